namespace VelleLia.Common.Communication.Interfaces
{
	/// <summary>
	/// Specifies a device to receive commands or support the data acquisition.
	/// </summary>
	public interface IDevice
	{
		/// <summary>
		/// Gets the IP to the device present in its network.
		/// </summary>
		string IP { get; }

		/// <summary>
		/// Gets the port over which the device communicates on its network.
		/// </summary>
		int Port { get; }
	}
}
