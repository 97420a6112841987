// Part of the Microsoft.JScript stand-in (see JScriptCodeProvider.cs): a script's run-time error.
using System;

namespace Microsoft.JScript
{
	/// <summary>
	/// Derives from Exception here, while JScript .NET's JScriptException derives from
	/// ApplicationException.
	/// </summary>
	public class JScriptException : Exception
	{
		private readonly int line;
		private readonly int column;
		private readonly int number;

		public JScriptException(string message, string source, int line, int column, int number)
			: base(message)
		{
			Source = source;
			this.line = line;
			this.column = column;
			this.number = number;
		}

		public int Line
		{
			get { return line; }
		}

		public int Column
		{
			get { return column; }
		}

		public int Number
		{
			get { return number; }
		}

		public string Description
		{
			get { return Message; }
		}
	}
}
