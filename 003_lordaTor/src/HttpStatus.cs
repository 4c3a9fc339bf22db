namespace lordaTor
{
  /// <summary>
  /// The result of a network request to the recorder.
  /// </summary>
  public enum HttpStatus
  {
    /// <summary>
    /// 正常
    /// </summary>
    OK,
    /// <summary>
    /// 需要proxy authentication
    /// </summary>
    NeedProxy,
    /// <summary>
    /// 逾時
    /// </summary>
    Timeout
  }
}
