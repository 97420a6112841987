using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DoasCore.IO
{
	/// <summary>
	/// This exception gets raised when the stream format does not match
	/// the stream format expected by the current formatter.
	/// </summary>
	public class InvalidStreamFormatException : Exception
	{
		/// <summary>
		/// Creates a standard exception instance.
		/// </summary>
		public InvalidStreamFormatException():base("Invalid stream format!")
		{
		}
	    
		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected InvalidStreamFormatException(SerializationInfo info, StreamingContext context):base(info,context)
		{
		}

		/// <summary>
		/// Creates an execption, which encapsulates the given inner exception.
		/// </summary>
		/// <param name="eInner">The inner exception.</param>
		public InvalidStreamFormatException(Exception eInner):base("Invalid stream format!",eInner)
		{
		}
	}
}
