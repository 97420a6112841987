namespace DoasCore.Device
{
	/// <summary>
	/// Overall state of a device.
	/// </summary>
	public enum DeviceState
	{
		/// <summary>
		/// Ordered by severity from Ok to Error.
		/// </summary>
		Ok      = 0,
		Warning = 1,
		Error   = 2
	}
}
