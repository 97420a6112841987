namespace DoasCore.Device
{
	/// <summary>
	/// Test of a serial device.
	/// </summary>
	public enum SerialDeviceTest
	{
		/// <summary>
		/// Serial device idles
		/// </summary>
		Idle = 0,
		/// <summary>
		/// Serial device testing communication
		/// </summary>
		TestCommunication = 1 << 0
	}
}
