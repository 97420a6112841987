/*
 * Connects console-style text input and output to a user interface through static handlers. The
 * writer collects text in a buffer and passes each flushed chunk to WriteEvent. Whole strings are
 * flushed at once, while single characters wait for a newline or a 200 ms one-shot timer. The
 * reader raises a query handler, which must fill LineBuffer or CharBuffer before returning, and
 * then returns whatever the handler left there.
 */
using System.IO;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace DoasCore.HMI
{
    public class UserInterfaceWriter : TextWriter, IUserInterfaceWriter
    {
        /// <summary>
        /// Static events, so every handler gets output from every writer instance.
        /// </summary>
        public static event HMIMessageHandler WriteEvent;
        public static event HMIMessageHandler StatusChangedEvent;
        public static event HMIMessageHandler AlertEvent;

        /// <summary>
        /// Static, so Status returns the last value set through any instance.
        /// </summary>
        protected static string szLastStatus;
        protected string szBuffer = "";
        protected Timer timerFlush = new Timer();

        public UserInterfaceWriter()
        {
            // The timer fires on a thread-pool thread, which is why every buffer access takes the
            // lock.
            timerFlush.Elapsed += this.OnFlushTimerElapsed;
        }

        // sounds an alarm
        public void Alert(string szText)
        {
            if (AlertEvent != null)
                AlertEvent(this, szText);
        }

        // the last status
        public string Status
        {
            get { return szLastStatus; }
            set
            {
                szLastStatus = value;
                if (StatusChangedEvent != null)
                    StatusChangedEvent(this, szLastStatus);
            }
        }

        // put a line of text
        public override void WriteLine(string szText)
        {
            lock (this)
            {
                // The lock is reentrant, so Write and Flush can lock again on the same thread.
                Write(szText + NewLine);
            }
        }

        public override void Write(char c)
        {
            lock (this)
            {
                szBuffer += c;
                // recognize the newline sequence and flush if appropiate,
                // otherwise flush later by the timer.

                int iNewLineCount = NewLine.Length;

                // Flushes when the buffer ends with NewLine, but only if something comes before
                // it. With NewLine "\r\n", "ab\r" plus '\n' gives "ab\r\n" (length 4 > 2), which
                // is flushed now; a bare "\r\n" (length 2) waits for the timer.
                if (szBuffer.Length > iNewLineCount &&
                    szBuffer.Substring(szBuffer.Length - iNewLineCount,
                                       iNewLineCount) == NewLine)
                    Flush();
                else
                    if (!timerFlush.Enabled)
                    {
                        // One-shot, and it is started only when not already running, so the 200 ms
                        // count starts from the first unflushed character.
                        timerFlush.Interval = 200;
                        timerFlush.AutoReset = false;
                        timerFlush.Start();
                    }
            }
        }

        public override void Write(string szText)
        {
            lock (this)
            {
                szBuffer += szText;
                // String writes are passed on immediately, whatever they end with.
                Flush();
            }
        }

        public override void Flush()
        {
            lock (this)
            {
                // Stopping first keeps a pending timer from raising an extra, empty flush later.
                timerFlush.Stop();
                if (szBuffer.Length > 0)
                {
                    // write the buffer to anyone interested...
                    if (WriteEvent != null)
                        WriteEvent(this, szBuffer);
                    // WriteEvent handlers run inside the lock, possibly on the timer thread.
                    szBuffer = "";
                }
            }
        }

        public override System.Text.Encoding Encoding
        {
            get { return System.Text.Encoding.Default; }
        }

        private void OnFlushTimerElapsed(object sender, ElapsedEventArgs eeaTimer)
        {
            Flush();
        }
    }

    public class UserInterfaceReader : TextReader, IUserInterfaceReader
    {
        /// <summary>
        /// Plain delegate fields, so any code can replace or clear them.
        /// </summary>
        public static HMIMessageHandler QueryLineInputEvent;
        public static HMIMessageHandler QueryInputEvent;
        public static HMIMessageHandler PeekInputEvent;

        private string szLineBuffer;
        private int iCharBuffer = -1;

        public UserInterfaceReader()
        {
        }

        /// <summary>
        /// reads a line from the keyboard and returns it as a string until <Return>
        /// </summary>
        public override string ReadLine()
        {
            if (QueryLineInputEvent != null)
            {
                // Cleared first so that a handler that sets nothing makes ReadLine return null.
                LineBuffer = null;
                QueryLineInputEvent(this, null);
                return LineBuffer;
            }
            else
                return null;
        }

        /// <summary>
        /// reads single character from the keyboard with echoing
        /// </summary>
        public override int Read()
        {
            if (QueryInputEvent != null)
            {
                // Reset to -1 so that a handler that leaves it alone gives end of input.
                CharBuffer = -1;
                QueryInputEvent(this, null);
                return CharBuffer;
            }
            else
                return -1;
        }

        /// <summary>
        /// reads single character from the keyboard without echoing
        /// </summary>
        public override int Peek()
        {
            if (PeekInputEvent != null)
            {
                CharBuffer = -1;
                PeekInputEvent(this, null);
                return CharBuffer;
            }
            else
                return -1;
        }

        public int CharBuffer
        {
            get { return iCharBuffer; }
            set { iCharBuffer = value; }
        }

        public string LineBuffer
        {
            get { return szLineBuffer; }
            set { szLineBuffer = value; }
        }
    }
}
