namespace lordaTor
{
  /// <summary>
  /// 影像呈現模式
  /// </summary>
  public enum ImageSizeMode
  {
    /// <summary>
    /// Chooses how a frame is fitted into its display area.
    /// </summary>
    StretchImage = 0,
    CenterImage = 1,
    Normal = 2
  } //public enum ImageSizeMode
}
