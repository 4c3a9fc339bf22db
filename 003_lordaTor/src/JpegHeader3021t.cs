using System.Windows.Forms;


namespace lordaTor
{
	/// <summary>
	/// 4100 支援 t code用
	/// </summary>
  public class JpegHeader3021t : JpegHeader3024
  {
    /// <summary>
    /// Adds nothing, so it parses exactly like JpegHeader3024.
    /// </summary>
    public JpegHeader3021t()
    {

    }
	}
}
