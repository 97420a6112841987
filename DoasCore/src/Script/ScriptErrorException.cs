using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DoasCore.Script 
{
    /// <summary>
    /// Exception carrying the errors that occured during script parsing and execution.
    /// </summary>
    [Serializable]
    public class ScriptErrorException : Exception, ISerializable 
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so ScriptErrors may return null.
        /// </summary>
        private ScriptError[] seScriptErrors = null;

        /// <summary>
        /// Creates a new exception.
        /// </summary>
        public ScriptErrorException () {}

        /// <summary>
        /// Creates a new exception with the specified errors.
        /// </summary>
        /// <param name="seErrors">The list of errors to associate to this exception.</param>
        public ScriptErrorException (ScriptError [] seErrors) : base ("A script error occured")
        {
            // The array is stored by reference; later changes by the caller show through
            // ScriptErrors.
            seScriptErrors = seErrors;
        }

        /// <summary>
        /// Creates a new exception with the specified errors and message.
        /// </summary>
        /// <param name="seErrors">The list of errors to associate to this exception.</param>
        /// <param name="szMessage">The error message to use.</param>
        public ScriptErrorException (ScriptError [] seErrors, string szMessage) : base (szMessage)
        {
            seScriptErrors = seErrors;
        }

        /// <summary>
        /// Creates a new exception with the specified errors and exception.
        /// </summary>
        /// <param name="seErrors">The list of errors to associate to this exception.</param>
        /// <param name="eError">The exception to encapsulate.</param>
        public ScriptErrorException (ScriptError [] seErrors, Exception eError) : base ("A script error occured", eError)
        {
            seScriptErrors = seErrors;
        }

        /// <summary>
        /// Gets the list of errors associate to this exception.
        /// </summary>
        public ScriptError[] ScriptErrors 
        {
            get { return seScriptErrors; }
        }

		/// <summary>
		/// Deserializion constructor
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected ScriptErrorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context):base (info, context)
		{
			// The key must match the one written in GetObjectData, or deserialization throws for a
			// missing member.
			seScriptErrors = (ScriptError[]) info.GetValue ("scriptErrors", typeof (ScriptError[]));
		}

		/// <summary>
		/// Serialization routine.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		void ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// The base data is written first so Message, inner exception and stack trace survive
			// the round trip alongside the error list.
			base.GetObjectData (info, context);
			// ScriptError is marked Serializable, so the whole array can be stored under this key.
			info.AddValue ("scriptErrors", seScriptErrors);
		}
    }
}
