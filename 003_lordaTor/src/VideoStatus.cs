namespace lordaTor
{
	/// <summary>
	/// Summary description for VideoStatus.
	/// </summary>
	public class VideoStatus
	{
		public VideoMode VideoMode = VideoMode.live;

		public VideoFrameStatus VideoFrameStatus = VideoFrameStatus.ok;
		/// <summary>
		/// Zero means the time is unknown.
		/// </summary>
		public long videoCreateTime = 0;//本帧视频的生成时间 0表示 unknown
		public int delayTime = 0;//延时 毫秒
		/// <summary>
		/// Can be negative.
		/// </summary>
		public int playRate = 0;//播放速度 可正可负
	}
}
