namespace DoasCore.Device
{
	/// <summary>
	/// An enumeration of serial ports that are available on the device.
	/// </summary>
	public enum SerialPort
	{
		/// <summary>
		/// No Port
		/// </summary>
		None = 0,
		/// <summary>
		/// COM1
		/// </summary>
		COM1  = 1,

		/// <summary>
		/// COM2
		/// </summary>
		COM2  = 2,

		/// <summary>
		/// COM3
		/// </summary>
		COM3  = 3,

		/// <summary>
		/// COM4
		/// </summary>
		COM4  = 4,

		/// <summary>
		/// COM5
		/// </summary>
		COM5  = 5,

		/// <summary>
		/// COM6
		/// </summary>
		COM6  = 6,

		/// <summary>
		/// COM7
		/// </summary>
		COM7  = 7,

		/// <summary>
		/// COM8
		/// </summary>
		COM8  = 8,
 
		/// <summary>
		/// COM9
		/// </summary>
		COM9  = 9,

		/// <summary>
		/// COM10
		/// </summary>
		COM10 = 10,

		/// <summary>
		/// COM11
		/// </summary>
		COM11 = 11,

		/// <summary>
		/// COM12
		/// </summary>
		COM12 = 12,
 
		/// <summary>
		/// COM13
		/// </summary>
		COM13 = 13,

		/// <summary>
		/// COM14
		/// </summary>
		COM14 = 14,

		/// <summary>
		/// COM15
		/// </summary>
		COM15 = 15,

		/// <summary>
		/// COM16
		/// </summary>
		COM16 = 16,

		/// <summary>
		/// COM17
		/// </summary>
		COM17 = 17,
 
		/// <summary>
		/// COM18
		/// </summary>
		COM18 = 18,

		/// <summary>
		/// COM19
		/// </summary>
		COM19 = 19,

		/// <summary>
		/// COM20
		/// </summary>
		COM20 = 20
	}
}
