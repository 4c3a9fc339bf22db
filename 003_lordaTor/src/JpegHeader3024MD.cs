using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援4124M D code用
  /// </summary>
  public class JpegHeader3024MD : JpegHeader3024M
  {

    public JpegHeader3024MD()
    {

      // Only the machine code differs from the parent class.
      myMachineCode = DVRUtil.iMC_3024MD;
    }

    
  }//public class JpegHeader 3024M D : JpegHeader3024M 

}
