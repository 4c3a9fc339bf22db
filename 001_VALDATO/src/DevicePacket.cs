namespace VALDATO
{
	/// <summary>
	/// A recorder found on the network, handed on by DelegateDeviceFound.
	/// </summary>
	public class DevicePacket
	{
	}
}
