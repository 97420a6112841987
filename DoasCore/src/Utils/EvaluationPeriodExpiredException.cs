using System;
using System.Runtime.Serialization;

namespace DoasCore.Utils
{
	/// <summary>
	/// Exception thrown when the evaluation period has expired.
	/// </summary>
	public class EvaluationPeriodExpiredException : Exception
	{
		/// <summary>
		/// Uses a fixed message. Throw it when the evaluation period has run out.
		/// </summary>
		public EvaluationPeriodExpiredException() : base("The evaluation period has expired!")
		{
		}

		protected EvaluationPeriodExpiredException(SerializationInfo info, StreamingContext context) : base(info,context)
		{
		}

	}
}
