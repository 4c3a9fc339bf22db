namespace VALDATO
{
	/// <summary>
	/// Named by frmMain only as a field type; the playback window is not part of this program.
	/// </summary>
	public class frmPlay : System.Windows.Forms.Form
	{
	}
}
