using System;
using System.Runtime.Serialization;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Thrown when a wrong parameter ID is used.
	/// </summary>
	[Serializable()]
	public class WrongParamIDException : System.Exception
	{
		/// <summary>
		/// These parameterless constructors fix the message text.
		/// </summary>
		public WrongParamIDException() : base ("Wrong parameter ID!")
		{}

	// deserialization support
		protected WrongParamIDException (SerializationInfo info, StreamingContext context) : base (info, context)
		{}
	}

	/// <summary>
	/// Thrown when a functionality is not implemented.
	/// </summary>
	[Serializable()]
	public class NotImplementedException : System.Exception
	{
		public NotImplementedException() : base ("Not implemented!")
		{}

	// deserialization support
		protected NotImplementedException (SerializationInfo info, StreamingContext context) : base (info, context)
		{}
	}
}
