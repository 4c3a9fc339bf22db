namespace lordaTor
{
	/// <summary>
	/// 錄影狀態
	/// </summary>
	public enum ImgRecordState
	{
	  /// <summary>
	  /// A yes-or-no recording flag kept in SequenceImageData.
	  /// </summary>
	  NoRecord = 0,		// 沒有正在錄影
	  Recording	= 1		// 已正在錄影
	} //public enum ImgRecordState
}
