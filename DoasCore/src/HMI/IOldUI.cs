using DoasCore.Device;
using DoasCore.Script;


namespace DoasCore.HMI
{
	/// <summary>
	/// 	<p>
	/// 		Interface describing a backward compatible common UI interface.
	/// 	</p>
	/// </summary>
	public interface IOldUI
	{

        /// <summary>
        /// Gets or sets the text displayed in the status bar.
        /// </summary>
        string Status
        {
            // Shared between the UI and running scripts.
            get;set;
        }

        /// <summary>
        /// Requesting the script to stop
        /// </summary>
        bool StopAllScripts
        {
            // When set, scripts are expected to poll it and stop.
            get;
            set;
        }

        /// <summary>
        /// Displays an alert text box and has only an OK button.
        /// </summary>
        /// <param name="szText">Text to display</param>
        void alert(string szText);

        /// <summary>
        /// Text to inform the user, has to confirm, cannot be aborted
        /// </summary>
        /// <param name="szText"></param>
        void confirm(string szText);

        /// <summary>
        /// Checks if user has pressed the "Stop" button lately.
        /// </summary>
        /// <returns>true if stop button has been pressed</returns>
        bool CheckStop();

        /// <summary>
        /// Stops the currently executed command file, and tries to stop every
        /// currently executed operation...
        /// </summary>
        void Exit();

        /// <summary>
        /// Displays a message box with a given message and response options.
        /// </summary>
        /// <param name="szText"></param>
        /// <param name="szCaption"></param>
        /// <param name="iMode"></param>
        int MessageBox(string szText, string szCaption, int iMode);

        /// <summary>
        /// Sends an Error message to the error buffer.
        /// </summary>
        /// <param name="szText"></param>
        void Error(string szText);

        /// <summary>
        /// Displays a Yes/no message box in a user select it.
        /// </summary>
        /// <param name="szText"></param>
        /// <param name="szCaption"></param>
        bool MessageBoxYesNo(string szText, string szCaption);

        /// <summary>
        /// Sleeps for the given time.
        /// </summary>
        /// <param name="iTime">Time to sleep in ms</param>
        void Sleep(int iTime);

        /// <summary>
        /// Executes an operating system command.
        /// </summary>
        /// <param name="szCommand"></param>
        /// <param name="bWaitFinished"></param>
        bool RunCommand(string szCommand, bool bWaitFinished);

        /// <summary>
        /// Plays a sound type.
        /// </summary>
        /// <param name="szSound"></param>
        /// <returns></returns>
        bool SoundPlay(string szSound);

        /// <summary>
        /// Displays an input box with a given message and returns a string.
        /// </summary>
        /// <param name="szMessage"></param>
        /// <param name="szDefault"></param>
        string ShowInputBox(string szMessage, string szDefault);
        
        /// <summary>
        /// Displays an input box with a given message and returns a double.
        /// </summary>
        /// <param name="szMessage"></param>
        /// <param name="fDefault"></param>
        double ShowInputBoxDouble(string szMessage, double fDefault);

	} // IOldUI
}
