namespace lordaTor
{
  /// <summary>
  /// 影像狀態
  /// </summary>
  public enum VideoFrameStatus
  {
    /// <summary>
    /// The numbering differs from ImageStatus, so the two must not be cast into each other.
    /// </summary>
    ok = 0,
    nodata = 1,
    baddata = 2,
    top = 3,
    end = 4
  } //public enum VideoFrameStatus
}
