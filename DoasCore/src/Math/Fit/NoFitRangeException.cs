using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DoasCore.Math.Fit
{
    /// <summary>
    /// This exception gets raised when no fit range is defined.
    /// </summary>
    [Serializable()]
    public class NoFitRangeException : Exception
    {
        /// <summary>
        /// Creates a standard exception instance.
        /// </summary>
        public NoFitRangeException() : base("Not fit range defined!")
        {
        }
    
        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected NoFitRangeException(SerializationInfo info, StreamingContext context):base(info,context)
        {
        }
    }
}
