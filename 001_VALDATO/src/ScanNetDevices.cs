namespace VALDATO
{
	/// <summary>
	/// Named by frmMain only as a field type; the network scan is not part of this program.
	/// </summary>
	public class ScanNetDevices
	{
	}
}
