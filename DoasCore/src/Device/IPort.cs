namespace DoasCore.Device
{
	/// <summary>
	/// <p>
	/// Interface for optical device device control ports
	/// </p>
	/// <p>
	/// Note: Ensure that number of ports and port names stay 
	/// the same for the lifetime of a port device!
	/// Otherwise anything might happend, including crashing your program 
	/// with illegal address access exceptions!
	/// </p>
	/// </summary>
	public interface IPort
	{
		#region -------------- IPort Properties -------------- 
		/// <summary>
		/// Gets the number of ports.
		/// </summary>
		int NumPorts { get; }

		/// <summary>
		/// Gets an list of port names.
		/// </summary>
		string[] PortNames { get; }

		#endregion//-- IPort Properties -------------- 

		#region ----------- IPort Methods -------------- 

		/// <summary>
		/// Sets a device control port.
		/// </summary>
		/// <param name="iPortID">requested port</param>
		/// <param name="Checked">port status</param>
		/// <returns></returns>
		bool SetPort(int iPortID, bool Checked);

		/// <summary>
		/// Reads a device control port.
		/// </summary>
		/// <param name="iPortID"></param>
		/// <returns></returns>
		bool GetPort(int iPortID);
		#endregion//-- IPort Methods ------------
	}
}
