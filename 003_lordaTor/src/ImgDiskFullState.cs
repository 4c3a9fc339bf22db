namespace lordaTor
{
	/// <summary>
	/// DVR硬碟已滿狀態列舉型態
	/// </summary>
	public enum ImgDiskFullState
	{
	  /// <summary>
	  /// Maps the disk-full flag to a named value.
	  /// </summary>
	  NoDiskFull = 0,	// 硬碟沒有爆滿
	  DiskFulled	= 1	// 硬碟已經爆滿
	} //public enum ImgDiskFullState
}
