using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DoasCore.IO
{
	/// <summary>
	/// Thrown by ASCIIFile.Serialize when the object is not an ISpectrum.
	/// </summary>
	public class InvalidObjectException : Exception
	{
		/// <summary>
		/// Creates a standard exception instance.
		/// </summary>
		public InvalidObjectException():base("Invalid object used for serialization! This formatter only supports objects of type DoasCore.Spectra.ISpectrum.")
		{
		}
	    
		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected InvalidObjectException(SerializationInfo info, StreamingContext context):base(info,context)
		{
		}
	}
}
