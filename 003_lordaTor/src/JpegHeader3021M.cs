using System.Windows.Forms;


namespace lordaTor
{
	/// <summary>
	/// 支援4187M用
	/// </summary>
	public class JpegHeader3021M : JpegHeader3024M
	{
		/// <summary>
		/// Only sets the machine code; parsing is inherited unchanged.
		/// </summary>
		public JpegHeader3021M()
		{
			myMachineCode = DVRUtil.iMC_3021M;
		}
	}//public class JpegHeader3021M : JpegHeader3024M
}
