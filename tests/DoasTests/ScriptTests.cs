using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DoasCore.HMI;
using DoasCore.Script;
using Xunit;

namespace DoasTests
{
	public class ScriptTests : Licensed
	{
		private readonly List<string> output = new List<string>();

		private string Run(params string[] files)
		{
			HMIMessageHandler onWrite = (s, text) => { lock (output) output.Add(text); };
			UserInterfaceWriter.WriteEvent += onWrite;
			TextWriter console = Console.Out;
			try
			{
				Script script = new Script();
				try { script.ExecuteScriptFile(files, new string[] { "arg0" }); }
				catch (Exception) { }
				if (!script.ScriptFinishedSuccessfully)
					return script.ScriptError[0].Line + ":" + script.ScriptError[0].Column + " " + script.ScriptError[0].Message;
				return null;
			}
			finally
			{
				UserInterfaceWriter.WriteEvent -= onWrite;
				Console.SetOut(console);
			}
		}

		private string Output { get { lock (output) return string.Join("", output.ToArray()); } }

		private static string ScriptFile(string dir, string name, string code)
		{
			string file = Path.Combine(dir, name);
			File.WriteAllText(file, code);
			return file;
		}

		[Fact]
		public void J27_ScriptFileUsesDoasCore()
		{
			string dir = Scratch("script");
			string file = ScriptFile(dir, "make.js",
				"import DoasCore.Spectra;\n" +
				"import DoasCore.Math;\n" +
				"var spec = Specbar.NewSpectrum('scripted');\n" +
				"spec.NChannel = 8;\n" +
				"SpecMath.AddScalar(SpecMath.Zero(spec), 15);\n" +
				"spec.SaveAs('" + Path.Combine(dir, "made.asc").Replace("\\", "/") + "');\n" +
				"var back = new DoasCore.IO.SpectrumFile().Open('" + Path.Combine(dir, "made.asc").Replace("\\", "/") + "');\n" +
				"print('max=' + back.Max + ' ' + arguments[0]);\n");
			Assert.Null(Run(file));
			Assert.Contains("max=15 arg0", Output);
		}

		[Fact]
		public void J27_ProjectMiniscriptAndErrors()
		{
			string dir = Scratch("script");
			string first = ScriptFile(dir, "a.js", "var shared = 20;\n");
			string second = ScriptFile(dir, "b.js", "print('sum=' + (shared + 22));\n");
			Assert.Null(Run(first, second));
			Assert.Contains("sum=42", Output);

			Assert.Null(Run("miniscript:print('mini ' + (6 * 7));"));
			Assert.Contains("mini 42", Output);

			string syntax = ScriptFile(dir, "syntax.js", "var ok = 1;\nvar = ;\n");
			Assert.StartsWith("2:5 ", Run(syntax));

			string runtime = ScriptFile(dir, "runtime.js", "var x = 1;\n\n  undefinedFunction();\n");
			string error = Run(runtime);
			Assert.StartsWith("3:3 ", error);
			Assert.Contains("undefinedFunction", error);
		}

		[Fact]
		public void J28_StopAndSuspendALoopingScript()
		{
			string dir = Scratch("script");
			string file = ScriptFile(dir, "loop.js",
				"var ui = new DoasCore.HMI.OldUI();\n" +
				"var n = 0;\n" +
				"while (!ui.CheckStop()) { n++; ui.Sleep(5); }\n" +
				"print('stopped');\n");
			Script script = new Script();
			Script.StopAllScripts = false;
			script.ExecuteScriptFileAsync(new string[] { file }, new string[0]);
			Thread.Sleep(1500);
			Assert.False(script.IsScriptFinished);
			script.SuspendScript();
			Thread.Sleep(100);
			Assert.True(script.IsScriptSuspended);
			script.ResumeScript();
			Script.StopAllScripts = true;
			Assert.True(script.WaitScriptFinished());
			Assert.True(script.IsScriptFinished);
			Script.StopAllScripts = false;
		}

		[Fact]
		public void J29_ConsoleReadLineGetsTheLineHandedIn()
		{
			// the handler stands for the console panel (main windows of other tests are set aside meanwhile)
			HMIMessageHandler panels = UserInterfaceReader.QueryLineInputEvent;
			UserInterfaceReader.QueryLineInputEvent = (sender, text) => ((UserInterfaceReader)sender).LineBuffer = "typed line";
			try
			{
				Assert.Null(Run("miniscript:var line = System.Console.ReadLine(); print('got ' + line);"));
				Assert.Contains("got typed line", Output);
			}
			finally { UserInterfaceReader.QueryLineInputEvent = panels; }
		}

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
			Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(90));

			Script.StopAllScripts = true;
			Assert.True(ui.CheckStop());
			Script.StopAllScripts = false;
			Assert.False(ui.CheckStop());

			string marker = Path.Combine(Scratch("shell"), "ran");
			Assert.True(ui.RunCommand("touch " + marker, true));
			Assert.True(File.Exists(marker));
			Assert.False(ui.RunCommand("/nonexistent/program", true));
		}
	}
}
