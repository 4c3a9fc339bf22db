namespace lordaTor
{
  /// <summary>
  /// 影像分割模式
  /// </summary>
  public enum DivisionMode
  {
    /// <summary>
    /// The numbers give the pane count, not the order of the members.
    /// </summary>
    Division16 = 16,
    Division9 = 9,
    Division4 = 4,
    Division1 = 1,
    Division6 = 6,
    Division8 = 8,
    Division10 = 10,
    Division13 = 13
  } //public enum DivisionMode
}
