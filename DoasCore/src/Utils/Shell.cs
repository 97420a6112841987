using System;
using System.Diagnostics;

namespace DoasCore.Utils
{
	/// <summary>
	/// This class encapsulates all access to system specific calls.
	/// </summary>
	public class Shell
	{
		protected static string szLastError = "";

		/// <summary>
		/// Invokes a command with given arguments.
		/// </summary>
		/// <param name="szCommand">the command to invoke</param>
		/// <param name="szArguments">the arguments for the command</param>
		/// <param name="bWaitFinished">if <value>true</value> the function will return after the process finishes
		/// </param>
		/// <returns><value>true</value> if successful</returns>
		public static bool ExecuteCommand(string szCommand, string szArguments, bool bWaitFinished)
		{
			try {
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.Arguments = szArguments;
				// ErrorDialog shows a system dialog when the start fails, which blocks a caller
				// with no UI.
				startInfo.ErrorDialog = true;
				startInfo.FileName = szCommand;
				// Process.Start can return null, for example when an existing process is reused,
				// and WaitForExit would then throw; that is caught and reported as an error.
				Process proc = Process.Start (startInfo);
				if (bWaitFinished)
					proc.WaitForExit();
			} catch (Exception e) {
				// The static last error is shared by all callers and is not cleared on success.
				szLastError = e.Message;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the last error message
		/// </summary>
		public static string LastError { get { return szLastError; } }
		
	}
}
