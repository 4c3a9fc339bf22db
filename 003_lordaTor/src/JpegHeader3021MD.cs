using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援4187M d用
  /// </summary>
  public class JpegHeader3021MD : JpegHeader3024M
  {
    /// <summary>
    /// Only sets the machine code; parsing is inherited unchanged.
    /// </summary>
    public JpegHeader3021MD()
    {
      myMachineCode = DVRUtil.iMC_3021MD;
    }
  }//public class JpegHeader3021MD : JpegHeader3024M
}
