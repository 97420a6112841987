using System;
using System.Text;

namespace DoasCore.Utils.ExceptionHandling
{
	/// <summary>
	/// Prepares the stack trace of an exception for display.
	/// </summary>
	public class ExceptionInfo
	{
		private Exception exception;
		private string szLastInnerType = null;
		private string szRenameFrom = null;
		private string szRenameTo = null;

		public ExceptionInfo(Exception ex)
		{
			exception = ex;
		}

		/// <summary>The exception described.</summary>
		public Exception Exception
		{
			get { return exception; }
		}

		/// <summary>
		/// Type name prefix: the shown stack ends with the last frame of such a type, so the
		/// frames of the callers below it (the executing host) are left out.
		/// </summary>
		public string StackTraceLastInnerType
		{
			get { return szLastInnerType; }
			set { szLastInnerType = value; }
		}

		/// <summary>
		/// File names in the stack trace that contain szFrom are shown with szTo instead.
		/// </summary>
		public void SetStackTraceRenameFile(string szFrom, string szTo)
		{
			szRenameFrom = szFrom;
			szRenameTo = szTo;
		}

		public string GetStackTrace(Exception ex)
		{
			if (ex.StackTrace == null)
				return "";
			string[] aszFrames = ex.StackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			int iLast = aszFrames.Length - 1;
			if (szLastInnerType != null)
			{
				for (int i = aszFrames.Length - 1; i >= 0; i--)
				{
					if (aszFrames[i].TrimStart().StartsWith("at " + szLastInnerType))
					{
						iLast = i;
						break;
					}
				}
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i <= iLast; i++)
			{
				string szFrame = aszFrames[i];
				if (szRenameFrom != null)
				{
					int iIn = szFrame.LastIndexOf(" in ");
					if (iIn >= 0 && szFrame.IndexOf(szRenameFrom, iIn) >= 0)
						szFrame = szFrame.Substring(0, iIn) + " in " + szRenameTo + szFrame.Substring(szFrame.LastIndexOf(':'));
				}
				sb.AppendLine(szFrame);
			}
			return sb.ToString();
		}
	}
}
