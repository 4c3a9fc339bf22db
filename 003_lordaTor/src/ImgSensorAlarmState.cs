namespace lordaTor
{
  /// <summary>
  /// 警報輸入州態
  /// </summary>
  public enum ImgSensorAlarmState
  {
    /// <summary>
    /// A yes-or-no sensor flag kept in SequenceImageData.
    /// </summary>
    NoSensorAlarm = 0,			// 警報輸入沒有動作
    SensorAlarming	= 1	// 警報輸入有動作
  } //public enum ImgSensorAlarmState
}
