namespace DoasCore.Device
{
	/// <summary>
	/// Status of a serial device.
	/// </summary>
	public enum SerialDeviceStatus
	{
		/// <summary>
		/// Serial device is error
		/// </summary>
		Error = 0,
		/// <summary>
		/// Serial device is ok
		/// </summary>
		OK = 1,
	}
}
