/*
 * Checks the OldUI script helpers without a window. Status text goes out through the static
 * UserInterfaceWriter event, Sleep waits, CheckStop follows the static Script.StopAllScripts flag,
 * and RunCommand reports whether a shell command succeeded.
 */
using System;
using System.IO;
using DoasCore.HMI;
using DoasCore.Script;
using Xunit;

namespace DoasTests
{
	public class ScriptTests : ScratchFolders
	{
		[Fact]
		public void J30_OldUIHelpersWithoutAWindow()
		{
			OldUI ui = new OldUI();
			string status = null;
			HMIMessageHandler onStatus = (s, text) => status = text;
			UserInterfaceWriter.StatusChangedEvent += onStatus;
			try { ui.Status = "working"; }
			finally { UserInterfaceWriter.StatusChangedEvent -= onStatus; }
			Assert.Equal("working", status);

			DateTime start = DateTime.Now;
			ui.Sleep(100);
			// The wait is checked against 90 ms rather than 100 ms, leaving room for clock
			// resolution.
			Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(90));

			Script.StopAllScripts = true;
			Assert.True(ui.CheckStop());
			// The static flag is reset so scripts in other tests are not stopped.
			Script.StopAllScripts = false;
			Assert.False(ui.CheckStop());

			string marker = Path.Combine(Scratch("shell"), "ran");
			Assert.True(ui.RunCommand("touch " + marker, true));
			// The file made by touch proves the command ran.
			Assert.True(File.Exists(marker));
			Assert.False(ui.RunCommand("/nonexistent/program", true));
		}
	}
}
