using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援4114M 4124M用
  /// </summary>
  public class JpegHeader3024M : JpegHeader3016
  {
    #region private variables

    /// <summary>
    /// The subclasses replace this in their constructors.
    /// </summary>
    protected int myMachineCode = 0x0541;

    #endregion private variables
  }//class JpegHeader 3024M : JpegHeader3016
}
