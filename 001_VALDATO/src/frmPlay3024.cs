namespace VALDATO
{
	/// <summary>
	/// Named by frmMain only as a field type; the playback window is not part of this program.
	/// </summary>
	public class frmPlay3024 : System.Windows.Forms.Form
	{
	}
}
