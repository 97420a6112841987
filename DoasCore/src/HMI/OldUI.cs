using System;
using System.Windows.Forms;

using DoasCore.Script;
using DoasCore.Utils;
using DoasCore.Utils.Win32.Native;

namespace DoasCore.HMI
{
	/// <summary>
	/// Simple GUI to reimplements the old functions to
	/// interact with the user.
	/// </summary>
	public class OldUI : IOldUI
	{
		UserInterfaceWriter uiMessages;

		/// <summary>
		/// Default constructor
		/// </summary>
		public OldUI() 
		{
			uiMessages = new UserInterfaceWriter();
		}

		/// <summary>
		/// The main window. Dialogs are made and shown on its thread; a script thread waits there
		/// for the answer.
		/// </summary>
		private static Form MainWindow
		{
			get { return System.Windows.Forms.Application.OpenForms.Count > 0 ? System.Windows.Forms.Application.OpenForms[0] : null; }
		}

		/// <summary>
		/// Display an alert message, e.g. in a MessageBox
		/// </summary>
		public void alert(string szText)
		{
			uiMessages.Alert( szText );
		}
		/// <summary>
		/// Display a confirmation message, e.g. in a MessageBox
		/// </summary>
		public void confirm(string szText)
		{
			// The message is shown like an alert and no answer is returned.
			uiMessages.Alert( szText );
		}
		/// <summary>
		/// Change a status message
		/// </summary>
		public string Status
		{
			get{ return uiMessages.Status; }
			set{ uiMessages.Status = value;	}
		}
		/// <summary>
		/// Execute a command-line
		/// </summary>
		/// <param name="szCommand">Command name and parameters</param>
		/// <param name="bWaitFinished">Wait until executed command has exited?</param>
		public bool RunCommand( string szCommand, bool bWaitFinished )
		{
			// The first space splits the program from its arguments. A leading space (n == 0), or
			// no space at all, runs the whole string as the program with no arguments.
			int n = szCommand.IndexOf( ' ' );
			if ( n > 0 )
				return Utils.Shell.ExecuteCommand( 
					szCommand.Substring( 0, n ),
					szCommand.Substring( System.Math.Min( n + 1, szCommand.Length - 1) ),
					bWaitFinished );
			else
				return Utils.Shell.ExecuteCommand( szCommand, "", bWaitFinished );
		}
		/// <summary>
		/// Standard Windows MessageBox
		/// </summary>
		public int MessageBox( string szText, string szCaption, int iMode )
		{
			Form main = MainWindow;
			if ( main != null && main.InvokeRequired )
				return (int)main.Invoke( new Func<string, string, int, int>( MessageBox ), szText, szCaption, iMode );
			// The iMode argument is ignored: only an OK button is ever shown, and the DialogResult
			// is returned as an int.
			return (int)System.Windows.Forms.MessageBox.Show( szText, szCaption, MessageBoxButtons.OK );
		}
		/// <summary>
		/// Exits the application
		/// </summary>
		public void Exit()
		{
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Windows MessageBox with Yes / No-Buttons. Returns true, if 
		/// "Yes" was pressed.
		/// </summary>
		public bool MessageBoxYesNo( string szText, string szCaption )
		{
			Form main = MainWindow;
			if ( main != null && main.InvokeRequired )
				return (bool)main.Invoke( new Func<string, string, bool>( MessageBoxYesNo ), szText, szCaption );
			DialogResult dr = System.Windows.Forms.MessageBox.Show(  
				szText, 
                szCaption, 
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question );

			return dr == DialogResult.Yes ? true : false;
		}
		/// <summary>
		/// Plays a sound
		/// </summary>
		/// <param name="szSoundFile">Sound file</param>
		/// <returns>True, if no error occurred</returns>
		public bool SoundPlay( string szSoundFile ) 
		{
			// SND_ASYNC returns at once, so true means only that playback started, not that it
			// finished.
			return Winmm.PlaySound(
				szSoundFile,
				System.IntPtr.Zero,	
				Convert.ToUInt32( Winmm.PlaySoundModifiers.SND_ASYNC ) |
					Convert.ToUInt32(Winmm.PlaySoundModifiers.SND_FILENAME )
				);
		}

		/// <summary>
		/// Suspends the current thread
		/// </summary>
		/// <param name="iTime"> time (in milliseconds)</param>
		public void Sleep( int iTime) 
		{
			System.Threading.Thread.Sleep(iTime);
		}
		/// <summary>
		/// Display an error message.
		/// </summary>
		/// <param name="szError">Message</param>
		public void Error( string szError)
		{
			alert( szError );
		}
		/// <summary>
		/// Display an input box.
		/// </summary>
		/// <param name="szMessage">Text</param>
		/// <param name="szDefault">Default input</param>
		/// <returns>User input (string)</returns>
		public string ShowInputBox(string szMessage, string szDefault)
		{
			Form main = MainWindow;
			if ( main != null && main.InvokeRequired )
				return (string)main.Invoke( new Func<string, string, string>( ShowInputBox ), szMessage, szDefault );
			InputBox ib = new DoasCore.Utils.InputBox();
			ib.TitleText = szMessage;
			ib.Item		= szDefault;
			if ( ib.ShowDialog() == DialogResult.OK )
			{
				return ib.Item;
			}

			// Cancelling gives an empty string, which cannot be told apart from empty input
			// confirmed with OK.
			return "";
		}
		/// <summary>
		/// Display an input box.
		/// </summary>
		/// <param name="szMessage">Text</param>
		/// <param name="fDefault">Default input</param>
		/// <returns>User input (double)</returns>
		public double ShowInputBoxDouble(string szMessage, double fDefault)
		{
			Form main = MainWindow;
			if ( main != null && main.InvokeRequired )
				return (double)main.Invoke( new Func<string, double, double>( ShowInputBoxDouble ), szMessage, fDefault );
			InputBox ib = new DoasCore.Utils.InputBox();
			ib.TitleText	= szMessage;
			ib.Item		= fDefault.ToString();
			if ( ib.ShowDialog() == DialogResult.OK )
			{
				// Parsing uses the current culture and throws FormatException on text that is not
				// a number; cancelling returns 0.
				return Convert.ToDouble( ib.Item );
			}

			return 0;
		}
		/// <summary>
		/// [please don't use this anymore!]
		/// </summary>
		public bool CheckStop()
		{
			// This reads the same static flag as StopAllScripts and affects every script, not only
			// the caller's.
			return Script.Script.StopAllScripts;
		}
		/// <summary>
		/// Set this to true to stop all running scipts.
		/// </summary>
		public bool StopAllScripts
		{
			get{ return Script.Script.StopAllScripts; }
			set{ Script.Script.StopAllScripts = value;	}
		}
	}
}
