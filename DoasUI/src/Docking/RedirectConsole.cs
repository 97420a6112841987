/*
 * Connects the core library's static user interface reader and writer events to this console.
 * Writes and alerts are shown in the text box, and input requests are answered by the blocking
 * read methods, with the answer stored back on the requesting reader. The constructor also swaps
 * System.Console's output, error and input streams for this console's writer and reader, saving
 * the previous streams so they can be restored. Dispose detaches the static handlers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DoasCore.HMI;

namespace DoasUI.Docking {
	public class RedirectConsole : Console {
		protected TextWriter oldOut;
		protected TextWriter oldError;
		protected TextReader oldIn;

		protected UserInterfaceReader reader = new UserInterfaceReader();
		protected UserInterfaceWriter writer = new UserInterfaceWriter();

		public RedirectConsole() : base() {
			// These events are static, so this instance receives them from every reader and writer
			// until Dispose removes the handlers.
			UserInterfaceWriter.AlertEvent += new HMIMessageHandler(OnAlert);
			UserInterfaceWriter.WriteEvent += new HMIMessageHandler(OnWrite);
			UserInterfaceReader.PeekInputEvent += new HMIMessageHandler(OnPeekInput);
			UserInterfaceReader.QueryInputEvent += new HMIMessageHandler(OnQueryInput);
			UserInterfaceReader.QueryLineInputEvent += new HMIMessageHandler(OnQueryLineInput);
			SystemConsole = true;
		}

		private void OnWrite(object objSender, string szOutput) {
			Write(szOutput);
		}

		/// <summary>
		/// The alert is also echoed into the console text before the box appears.
		/// </summary>
		private void OnAlert(object objSender, string szMessage) {
			// The message box is made and shown on the UI thread; the raising thread waits for it.
			if (InvokeRequired) {
				Invoke(new HMIMessageHandler(OnAlert), new object[] { objSender, szMessage });
				return;
			}
			OnWrite(objSender, szMessage+Environment.NewLine);
			MessageBox.Show(szMessage, "Alert", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void OnQueryLineInput(object objSender, string szMessage) {
			UserInterfaceReader source = (UserInterfaceReader)objSender;
			// The thread raising the event waits here until a full line is typed, then reads the
			// line from LineBuffer.
			source.LineBuffer = QueryLineInput();
		}

		private void OnQueryInput(object objSender, string szMessage) {
			UserInterfaceReader source = (UserInterfaceReader)objSender;
			source.CharBuffer = QueryInput();
		}

		private void OnPeekInput(object objSender, string szMessage) {
			UserInterfaceReader source = (UserInterfaceReader)objSender;
			source.CharBuffer = PeekInput();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Removal works with new delegate objects because delegates with the same target
				// and method compare equal.
				UserInterfaceWriter.AlertEvent -= new HMIMessageHandler(OnAlert);
				UserInterfaceWriter.WriteEvent -= new HMIMessageHandler(OnWrite);
				UserInterfaceReader.PeekInputEvent -= new HMIMessageHandler(OnPeekInput);
				UserInterfaceReader.QueryInputEvent -= new HMIMessageHandler(OnQueryInput);
				UserInterfaceReader.QueryLineInputEvent -= new HMIMessageHandler(OnQueryLineInput);
			}
			base.Dispose(disposing);
		}
		public void CaptureSystemConsole() {
			lock (this) {
				oldOut = System.Console.Out;
				oldError = System.Console.Error;
				oldIn = System.Console.In;
				// Output and error share a single writer, so both streams appear in the same text
				// box.
				System.Console.SetError(writer);
				System.Console.SetOut(writer);
				System.Console.SetIn(reader);
			}
		}
		
		public void RestoreSystemConsole() {
			lock (this) {
				if (oldIn != null)	  {
					System.Console.SetIn(oldIn);
				}
				// Clearing the saved streams makes SystemConsole report false after a restore.
				oldIn = null;
				if (oldOut != null) {
					System.Console.SetOut(oldOut);
				}
				oldOut = null;
				if (oldError != null) {
					System.Console.SetError(oldError);
				}
				oldError = null;
			}
		}
		
		public UserInterfaceReader In { 
			get { 
				return reader;
			}
		}

		public UserInterfaceWriter Out { 
			get { 
				return writer;
			}
		}
		
		public UserInterfaceWriter Error { 
			get { 
				return writer;
			}
		}
		
		/// <summary>
		/// Reports capture by whether a previous output stream is saved. Setting the property
		/// captures or restores the system console.
		/// </summary>
		public bool SystemConsole {
			get {
				return (oldOut != null);
			}
			set {
				if (value)
					CaptureSystemConsole();
				else 
					RestoreSystemConsole();
			}
		}
	}
}
