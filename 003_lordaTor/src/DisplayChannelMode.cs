namespace lordaTor
{
  /// <summary>
  /// 顯示頻道號碼模式
  /// </summary>
  public enum DisplayChannelMode
  {
    /// <summary>
    /// Any other value falls outside the defined modes.
    /// </summary>
    None = 0,
    /// <summary>
    /// RealChannelID
    /// </summary>
    RealChannelID = 1,
    /// <summary>
    /// ChannelTitle
    /// </summary>
    ChannelTitle = 2,
    /// <summary>
    /// Equals RealChannelID plus ChannelTitle when the values are read as flags.
    /// </summary>
    All = 3
  } //public enum DisplayChannelMode

} //namespace lordaTor
