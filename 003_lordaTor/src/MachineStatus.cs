namespace lordaTor
{
	/// <summary>
	/// Summary description for MachineStatus.
	/// </summary>
	public class MachineStatus
	{
		public bool isRecording = false;
		public int channelIndex = 0;
		public bool isPlaying = false;
		public bool isPaused = false;
		/// <summary>
		/// Can be negative.
		/// </summary>
		public int playRate = 0;//播放速度 可正可负
	}
}
