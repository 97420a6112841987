/*
 * Turns a text box into a console. Text written from any thread is gathered in a pending buffer
 * and moved into the box on the UI thread, either by a 200 ms timer or once the buffer grows past
 * a tenth of MaxLength. Old text is dropped to keep the box under half of MaxLength. Typed keys
 * build an input buffer, and two manual-reset events let a reading thread block until a character
 * or a carriage return arrives. The instance lock guards both buffers.
 */
using System;
using System.Threading;
using System.Text;
using System.Windows.Forms;

namespace DoasUI.Docking {
	public class Console : TextBox {
		private const char cReturn = '\r';
		
		/// <summary>
		/// Null means nothing is pending. Write creates it, and FlushBuffer takes it and sets it
		/// back to null.
		/// </summary>
		private System.Text.StringBuilder outputBuffer;
		private System.Windows.Forms.Timer flushTimer;

		private object synchFlushBuffer = new object();

		private string szInputBuffer = "";
		/// <summary>
		/// Stays signalled while the input buffer is believed to hold a carriage return, so the
		/// line reader does not block.
		/// </summary>
		private ManualResetEvent mreLineFeed = new ManualResetEvent(false);
		/// <summary>
		/// Stays signalled while the input buffer is believed to be non-empty, so the character
		/// reader does not block.
		/// </summary>
		private ManualResetEvent mreCharacter = new ManualResetEvent(false);

		public Console() {
			AcceptsTab = true;
			Multiline = true;
			Enter += new System.EventHandler(OnTextBox_Enter);
			KeyPress += new System.Windows.Forms.KeyPressEventHandler(OnTextBox_KeyPress);
			
			ScrollBars = System.Windows.Forms.ScrollBars.Both;
			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			flushTimer = new System.Windows.Forms.Timer();
			flushTimer.Interval = 200;
			flushTimer.Tick += new System.EventHandler(flushTimer_Tick);
			flushTimer.Enabled = true;
			
		}

		private void flushTimer_Tick(object sender, System.EventArgs e) {
			FlushBuffer();
		}
		
		protected void FlushBuffer() {
			string szBuffer;
			int maxSize, length;
			
			// The pending text is swapped out under the instance lock, so a writer that starts
			// after this point begins a fresh buffer.
			lock (this) {
				if( outputBuffer == null ) return;
				szBuffer = outputBuffer.ToString();
				outputBuffer = null;
			}
			
			lock (synchFlushBuffer) {
				maxSize = MaxLength/2;
				
				// With MaxLength 1000 the limit is 500. If the box holds 400 characters and 200
				// arrive, the last branch keeps the final 200 old characters plus the new ones,
				// giving 400.
				if( TextLength + szBuffer.Length >= maxSize ) {
					if (szBuffer.Length >= maxSize) {
						// The new text alone reaches the limit, so only its tail replaces
						// everything shown.
						Text = szBuffer.Substring(szBuffer.Length-maxSize,maxSize-1);
					} else if( szBuffer.Length > TextLength ) {
						// With 100 shown and 450 arriving, the last 50 old characters are kept,
						// for 500 in total.
						length = maxSize - szBuffer.Length;
						Text = Text.Substring(Text.Length - length, length) + szBuffer;
					} else {
						Text = Text.Substring(szBuffer.Length, TextLength - szBuffer.Length) + szBuffer;
					}
				} else {
					AppendText(szBuffer);
				}
				ScrollToTextEnd();
			}
		}
		
		private void OnTextBox_KeyPress(object sender, KeyPressEventArgs e) {
			lock (this) {
				szInputBuffer += e.KeyChar; 
				mreCharacter.Set();
				if (e.KeyChar == cReturn) {
					mreLineFeed.Set();
				}
			}
		}

		private void ScrollToTextEnd() {			
			SelectionStart = Text.Length;
			SelectionLength = 0;
			ScrollToCaret();
		}
		
		private void OnTextBox_Enter(object sender, System.EventArgs e) {
			SuspendLayout();
			ScrollToTextEnd();
			ResumeLayout();
		}

		// To print a text string on the console text box, use this function.
		public void Write(string szOutput) {
			// The text box may only be touched on its UI thread, so calls from other threads are
			// re-run there, and the caller waits.
			if (InvokeRequired) {
				WriteDelegate d = new WriteDelegate(Write);
				Invoke(d, new object[] { szOutput });
			} else {
				lock (this) {
					if( outputBuffer == null ) {
						outputBuffer = new StringBuilder(szOutput);
					} else {
						outputBuffer.Append( szOutput );
					}
					
					// Flushes early instead of waiting for the timer once a large amount is
					// pending.
					if( outputBuffer.Length > MaxLength / 10 ) {
						FlushBuffer();
					}
				}
			}
		}

		public void WriteLine(string szText) {
			Write( szText + Environment.NewLine );
		}

		/// <summary>
		/// Reads a line.
		/// </summary>
		public string QueryLineInput() {
			// Blocks until a carriage return is typed. If the buffer holds none on waking, the
			// method returns null.
			mreLineFeed.WaitOne();
			lock (this) {
				int nIndexOfEOL = szInputBuffer.IndexOf(cReturn);
				if (nIndexOfEOL < 0) {
					return null;
				}
				// The returned line excludes the carriage return. Any later input stays buffered.
				string szLine = szInputBuffer.Substring(0, nIndexOfEOL);
				if (nIndexOfEOL < szInputBuffer.Length-1) {
					szInputBuffer = szInputBuffer.Substring(nIndexOfEOL+1);
				} else {
					szInputBuffer = "";
				}
				// Resets the events so the next wait blocks unless the remaining input still
				// satisfies it.
				if (szInputBuffer.Length <= 0) {
					mreCharacter.Reset();
					mreLineFeed.Reset();
				} else {
					if (szInputBuffer.IndexOf(cReturn) < 0) {
						mreLineFeed.Reset();
					}
				}
				return szLine;
			}
		}

		/// <summary>
		/// Reads a character.
		/// </summary>
		public int QueryInput() {
			// Blocks until any key is typed. If the buffer is empty on waking, the method returns
			// -1.
			mreCharacter.WaitOne();
			lock (this) {
				int nChar = -1;

				if (szInputBuffer.Length > 0) {
					nChar = szInputBuffer[0];
					szInputBuffer = szInputBuffer.Substring(1);

					if (nChar == cReturn && szInputBuffer.IndexOf(cReturn) < 0) {
						mreLineFeed.Reset();
					}
				}

				if (szInputBuffer.Length <= 0) {
					mreCharacter.Reset();
				}

				return nChar;
			}
		}

		/// <summary>
		/// Peeks at the next character.
		/// </summary>
		public int PeekInput() {
			// Returns at once without waiting or consuming input, giving -1 when nothing is
			// buffered.
			lock (this) {
				if (szInputBuffer.Length > 0) {
					return szInputBuffer[0];
				} else {
					return -1;
				}
			}
		}

		private delegate void WriteDelegate(string text);
	}
}
