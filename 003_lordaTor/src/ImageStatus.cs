namespace lordaTor
{
  /// <summary>
  /// 影像狀態
  /// </summary>
  public enum ImageStatus
  {
    Normal = 0,
    None = 1,
    Bad = 2,
    EOF = 3,
    TOP = 4,
    Denied = 5,	// 拒絕使用者登入
    /// <summary>
    /// The parsers give Invalid for any status code they do not know.
    /// </summary>
    Invalid = 6
  } //public enum ImageStatus
}
