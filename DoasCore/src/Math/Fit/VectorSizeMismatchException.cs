using System;
using System.Runtime.Serialization;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Exception on Vector size mismatch when two vectors are supposed to have the same size
	/// </summary>
	[Serializable]
	public class VectorSizeMismatchException : Exception 
	{
		/// <summary>
		/// Uses a fixed message. Throw it when two vectors are required to have equal length.
		/// </summary>
		public VectorSizeMismatchException() : base( "Vector size mismatch!" )
		{
		}

		protected VectorSizeMismatchException(SerializationInfo info, StreamingContext context) 
			: base(info, context) 
		{
		}

	}
}
