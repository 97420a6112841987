/*
 * Serializable exception for an unsupported vector operation, with a fixed message and the
 * protected constructor used for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Exception on unsupported vector math operation
	/// </summary>
	[Serializable]
	public class VectorOperationNotAllowedException : Exception 
	{

		public VectorOperationNotAllowedException() : base("Operation not allowed!")
		{
		}

		protected VectorOperationNotAllowedException(SerializationInfo info, StreamingContext context) 
			: base(info, context) 
		{
		}

	}
}
