namespace lordaTor
{
  /// <summary>
  /// 移動偵測狀態
  /// </summary>
  public enum ImgMotionAlarmState
  {
    /// <summary>
    /// A yes-or-no motion flag kept in SequenceImageData.
    /// </summary>
    NoMotion = 0,	// 沒有啟動移動偵測功能
    Motioning	= 1	// 已啟動移動偵測功能
  } //public enum ImgMotionAlarmState
}
