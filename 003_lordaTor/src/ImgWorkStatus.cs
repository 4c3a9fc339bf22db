namespace lordaTor
{
  /// <summary>
  /// 影像工作狀態
  /// </summary>
  public enum ImgWorkStatus
  {
    /// <summary>
    /// A non-zero play rate requires any value other than None.
    /// </summary>
    None = 0,
    Live = 1,
    Play = 2,
    Pause = 3,
    DVRPlay = 4
  } //public enum ImgWorkStatus
}
