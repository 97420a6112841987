namespace DoasCore.Device
{
	/// <summary>
	/// Status of a device motor
	/// </summary>
	public enum MotorStatus
	{
		/// <summary>
		/// Motor is not moving
		/// </summary>
		Stopped = 0,

		/// <summary>
		/// Motor is moving
		/// </summary>
		Running = 1,

		/// <summary>
		/// Motor has reached the forward end position
		/// </summary>
		EndForward = 2,

		/// <summary>
		/// Motor has reached the backward end position
		/// </summary>
		EndBackward = 3,

		/// <summary>
		/// Motor status error
		/// </summary>
		StatusError = 4
	}
}
