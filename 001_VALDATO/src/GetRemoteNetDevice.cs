namespace VALDATO
{
	/// <summary>
	/// Named by frmMain only as a field type; the remote device query is not part of this program.
	/// </summary>
	public class GetRemoteNetDevice
	{
	}
}
