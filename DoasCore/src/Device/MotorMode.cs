namespace DoasCore.Device
{
	/// <summary>
	/// Available modes of oeration for a device motor
	/// </summary>
	public enum MotorMode
	{
		/// <summary>
		/// Motor driver control disabled (to be avoided - with all (yet) known MClink controller types, 
		/// motors are damaged when changing motor mode at a high rate!)
		/// </summary>
		Disabled = 0,

		/// <summary>
		/// Standard full step mode (MClink controller up to v3.17).
		/// </summary>
		FullStep = 1,

		/// <summary>
		/// Low speed half step mode (MClink to v3.17).
		/// </summary>
		HalfStep = 2
	}
}
