namespace lordaTor
{
  /// <summary>
  /// 實作透過網路要求EvolutionIP的功能
  /// </summary>
  public interface IDVRNetRequest 
  {
    /// <summary>
    /// 主機位址
    /// </summary>
    string Hostname
    {
      set;
      get;
    }

    /// <summary>
    /// 主機埠號
    /// </summary>
    int Port
    {
      set;
      get;
    }

    /// <summary>
    /// HTTP請求相對位址
    /// </summary>
    string AbsolutePath
    {
      // Each WaitRequest and DoRequest call also takes its own path argument.
      set;
      get;
    }

    /// <summary>
    /// 逾時時間
    /// </summary>
    int Timeout
    {
      // Requests that take longer than this are abandoned.
      set;
      get;
    }

    /// <summary>
    /// 透過網路取回訊息
    /// </summary>
    string LastMessage{get;}

    /// <summary>
    /// An opaque object carried with the request for the caller's own use.
    /// </summary>
    object Context{set;get;}

    /// <summary>
    /// A setting on the request that asks for a specific response type.
    /// </summary>
    string SpecifiedRespType{set;get;}


    /// <summary>
    /// 依照指示參數請求主機
    /// </summary>
    string WaitRequest(string strAbsolutePath, string strRequest);

    /// <summary>
    /// Also returns the raw response as an ImageSource for header parsing.
    /// </summary>
    string WaitRequest(string strAbsolutePath, string strRequest, out ImageSource imageSource);

    /// <summary>
    /// 要求主機
    /// </summary>
    string WaitRequest(string strAbsolutePath, string strRequest, out bool bProxyAuthenticationRequired);

    /// <summary>
    /// 非同步要求主機
    /// 請求主機之後，直接返回
    /// </summary>
    void DoRequest(string strAbsolutePath, string strRequest);

    /// <summary>
    /// 終止連線
    /// </summary>
    void AbortRequest();

    /// <summary>
    /// 增加請求主機完成所代入的Function
    /// </summary>
    void AddOnRequestComplete(DVRNetCompleteCallBack handler);

    /// <summary>
    /// 移除請求主機完成所代入的Function
    /// </summary>
    void RemoveOnRequestComplete(DVRNetCompleteCallBack handler);

  }
}
