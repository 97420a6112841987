using System;
using System.Runtime.Serialization;

namespace DoasCore.Device
{
	/// <summary>Should be throw the the device is not present in the host</summary>
	[Serializable]
	public class DeviceNotPresent : System.Exception
	{
		/// <summary>
		/// Raised when the device cannot be found on the host; the message is always "Device not
		/// present.".
		/// </summary>
		public DeviceNotPresent()
			: base("Device not present.")
		{
		}
		protected DeviceNotPresent(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		/// <summary>
		/// Keeps the underlying failure as the inner exception.
		/// </summary>
		public DeviceNotPresent(Exception e)
			: base("Device not present.", e)
		{
		}
	}
}
