using System.Globalization;


namespace DoasCore.Script
{
	/// <summary>
	/// DOAS script interface
	/// </summary>
	public interface IScript
	{

		#region -------------- Events -------------- 
		/// <summary>
		/// Indicates that the script has successfully been compiled.
		/// </summary>
		event ScriptCompiledSuccessful ScriptCompiledSuccessfulEvent;
        
		/// <summary>
		/// Indicates that StopScript property has been changed.
		/// </summary>
		event ScriptStoppingChanged ScriptStoppingChangedEvent;

		#endregion//-- Events ----------

		#region ---------- Start/Stop functions -------------- 

		/// <summary>
		/// Start the ExecuteScriptFile function as a separate thread.
		/// </summary>
		/// <param name="arrayScriptFile">Lines of the script to execute</param>
		/// <param name="szArgs">Arguments specified at script tags, one for each tag</param>
		/// <returns>true if starting succeeded, false otherwise</returns>
		bool ExecuteScriptFileAsync(string [] arrayScriptFile, string [] szArgs);

		/// <summary>
		/// Is the script file still executing, or has execution finished or stopped?
		/// </summary>
		bool IsScriptFinished
		{
			// True also after a stop or an error. Check ScriptFinishedSuccessfully for the
			// outcome.
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the script is suspended
		/// </summary>
		bool IsScriptSuspended
		{
			get;
		}

		/// <summary>
		/// Wait for script execution to finish
		/// </summary>
		bool WaitScriptFinished();
		
		/// <summary>
		/// Execute the indicated script file (synchronously in the caller's thread)
		/// </summary>
		/// <param name="arrayScriptFile">Lines of the script to execute</param>
		/// <param name="szArgs">Arguments specified at script tags, one for each tag</param>
		/// <returns>true if execution has successfully been terminated - 
		/// use ScriptError to retrieve possible script errors</returns>
		bool ExecuteScriptFile(string [] arrayScriptFile, string [] szArgs);


		/// <summary>
		/// Terminates the script interpreter completely.
		/// </summary>
		/// <returns>True if successful</returns>
		bool TerminateScript();

		/// <summary>
		/// Stop or don't stop command file execution.
		/// </summary>
		bool StopScript
		{
			// Only a request. The interpreter has to observe it, and changes raise
			// ScriptStoppingChangedEvent.
			get;
			set;
		}

		/// <summary>
		/// Gets a list of of script errors (parse and/or execution errors)
		/// </summary>
		ScriptError [] ScriptError
		{
			// Check this even when ExecuteScriptFile returned true.
			get;
		}

		/// <summary>
		/// Indicates that the script has been terminated successfully.
		/// </summary>
		bool ScriptFinishedSuccessfully
		{
			get;
		}

		/// <summary>
		/// Gets/sets the culture to run the script in:
		/// <ul>
		/// <li>
		/// Note1: In most cases, the dsp file should already contain the actually 
		/// used culture - otherwise the spectrum result data can't be re-computed by
		/// anyone but the machine, the script has initially been run with;
		/// <li>
		/// Note2: Script scan files (.sds) and enhanced .ASC-Files
		/// are always stored using the en-US format - as are device translation tables.
		/// </ul>
		/// </summary>
		CultureInfo Culture
		{
			// Affects how numbers and dates are read while the script runs.
			get;
			set;
		}
		/// <summary>
		/// Suspend any currently running scripts.
		/// </summary>
		/// <returns>The suspend state of the script.</returns>
		bool SuspendScript();

		/// <summary>
		/// Resumes suspended execution of all scripts.
		/// </summary>
		/// <returns>The suspend state of teh script.</returns>
		bool ResumeScript();
		#endregion//-- Start/Stop functions ----------

	}
}
