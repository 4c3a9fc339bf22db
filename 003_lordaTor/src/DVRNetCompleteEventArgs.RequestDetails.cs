/*
 * Holds the details of one host request that a completion event reports to DVRNetCompleteCallBack
 * handlers: the port used, the host's response text, the message read from the stream and the
 * response time. The string fields start as empty strings and the numbers at zero, so a handler
 * that reads an unset value gets those rather than null.
 */
using System;

namespace lordaTor
{
  /// <summary>
  /// DVRNetCompleteEventArgs 的摘要描述。
  /// </summary>
  public partial class DVRNetCompleteEventArgs : EventArgs
  {
    private int iRequestPort = 0;
    private string strRequestResponse = "";
    private string strMessage = "";
    private double responseTime = 0;
    private bool isProxyAuthenticationRequired = false;


    public int RequestPort
    {
      get{ return this.iRequestPort; }
      set{ this.iRequestPort = value; }
    }

    public string RequestResponse
    {
      get{ return this.strRequestResponse; }
      set{ this.strRequestResponse = value; }
    }

    /// <summary>
    /// message got from io stream
    /// </summary>
    public string Message
    {
      get{ return this.strMessage; }
      set{ this.strMessage = value; }
    }

    public double ResponseTime
    {
      get{ return this.responseTime; }
      set{ this.responseTime = value; }
    }

    public bool IsProxyAuthenticationRequired
    {
      get{ return this.ProxyAuthenticationRequired; }
      set{ this.ProxyAuthenticationRequired = value; }
    }

  }
}
