/*
 * Plain field holder for the 256-byte group-of-pictures header, filled by
 * DvrGopHeaderOperator.CreateDvrGopHeader in the order the fields appear in the stream.
 */
using Melralin.BlackBox;

namespace lordaTor
{
	/// <summary>
	/// Summary description for DvrGopHeader.
	/// </summary>
	public class DvrGopHeader
	{
		/// <summary>
		/// CreateDvrGopHeader reads nothing unless the stream is at least this long.
		/// </summary>
		public const int GOPHeaderSize = 256;//GOP 大小

		public string tag = "";//4byte,Current  LIVS=live stram,LIVP=LIVE PREVIEW IMAGE,LIVR=REC  FILE

		public int resv1 = 0;
		public int size = 0;
		public int year = 0;
		public int day = 0;
		public int month = 0;
		public int minute = 0;
		public int hour = 0;
		public int resv2 = 0;
		public int second = 0;

		public int quality = 0;
		public int rate = 0;
		public int frameCount = 0;

		public long gopID = 0;

		public int flags = 0;
		public int checkSum = 0;
		/// <summary>
		/// Filled with all 32 values, even though a valid header has at most 30 frames.
		/// </summary>
		public int[] frameOffset = new int[32];

		public int checkSumIFrame = 0;
		public int channelFlags = 0;
		public int audioOffset = 0;
		public int audioSize = 0;
		public int audioSampleRate = 0;
		public int sensorAlarmFlag = 0;
		public int motionAlarmFlag = 0;
		public int imageWidth = 0;
		public int imageHeight = 0;
		public int imageDivBlock = 1;
		public int tvSystem = 0;

		/// <summary>
		/// Together with the fields above it, this makes exactly 256 bytes.
		/// </summary>
		public byte[] resv = new byte[70];
	}
}
