/*
 * Tests the Windows Forms interface: the main form and its docked panels, the progress panel,
 * multi-value input, the exception dialog, the output console and launching an external editor.
 * Field and Find are static helpers that WorkflowTests also uses. Field reads a named field by
 * reflection, and Find searches the control tree. The tests act through the controls' private
 * fields, for example clicking buttons with PerformClick. They then check the controls or the core
 * objects those controls feed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DoasCore.HMI;
using DoasCore.Utils;
using DoasCore.Utils.ExceptionHandling;
using DoasUI;
using DoasUI.Docking;
using DoasUI.Tools;
using Xunit;

namespace DoasTests
{
	public class UiTests : ScratchFolders
	{
		/// <summary>
		/// Walks from the runtime type up through every base type, because GetField on a derived
		/// type does not return private fields declared in a base class. The most derived match
		/// wins. A field of the wrong type throws at the cast.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>
		/// Depth-first search in Controls order that tests each child before its children. It
		/// returns the first match, or null when the subtree holds none.
		/// </summary>
		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
					return (T)child;
				T found = Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void J0_MainFormOpensWithItsPanelsAndKeepsTheirSettings()
		{
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			Assert.NotNull(Find<ScriptControl>(form));
			Assert.NotNull(Find<QuickScripts>(form));
			Assert.NotNull(Find<RedirectConsole>(form));
			Assert.NotNull(Find<SpectrographControl>(form));
			Assert.NotNull(Find<ADCControl>(form));
			Assert.NotNull(Find<FitSequence>(form));
			Assert.NotNull(Find<DoasUI.Tools.ProgressBar>(form));
			Assert.NotNull(Find<DoasUI.Info.LogoDisplay>(form));

			CheckBox fullError = Field<CheckBox>(Find<ScriptControl>(form), "checkBoxFullError");
			// Flips the current setting, so the test works from either starting value.
			bool changed = !fullError.Checked;
			fullError.Checked = changed;
			form.Close();
			Application.DoEvents();

			MainForm again = new MainForm();
			// The second form is never shown, so the setting must already be applied after
			// construction.
			try { Assert.Equal(changed, Field<CheckBox>(Find<ScriptControl>(again), "checkBoxFullError").Checked); }
			finally { again.Close(); }
		}

		[Fact]
		public void J41_StatusIsShownInTheLogoDisplay()
		{
			MainForm form = new MainForm();
			try
			{
				// The status is set through a separate OldUI object, and the logo display of the
				// form created above must show it.
				new OldUI().Status = "Measuring...";
				Assert.Equal("Measuring...", Find<DoasUI.Info.LogoDisplay>(form).Status);
			}
			finally { form.Close(); }
		}

		[Fact]
		public void J40_ProgressPanelShowsCoreProgressAndCancels()
		{
			using (DoasUI.Tools.ProgressBar panel = new DoasUI.Tools.ProgressBar())
			{
				DoasCore.HMI.ProgressBar progress = new DoasCore.HMI.ProgressBar();
				progress.Maximum = 10;
				// The panel exists first and must follow this core object, showing value 4 and its
				// text.
				progress.CurrentValue = 4;
				progress.Text = "Working";
				Assert.Equal(4, Field<System.Windows.Forms.ProgressBar>(panel, "progressBarStatus").Value);
				Assert.Equal("Working", Field<Label>(panel, "labelText").Text);
				Assert.False(progress.CancelPressed);
				// A click on the panel's cancel button must set CancelPressed on the core object,
				// and disposing that object must hide the panel.
				Field<Button>(panel, "buttonCancel").PerformClick();
				Assert.True(progress.CancelPressed);
				progress.Dispose();
				Assert.False(panel.Visible);
			}
		}

		[Fact]
		public void J43_MultiInputControlBuildsOneInputPerItem()
		{
			MultiInputControl inputs = new MultiInputControl();
			// Value 2.5 is above Max 2.0 and the read-back expects 2.0, so the double input holds
			// its maximum.
			MultiInputControl.InputItem number = new MultiInputControl.InputItem { TypeName = "double", Description = "Factor", Value = 2.5, Max = 2.0 };
			MultiInputControl.InputItem count = new MultiInputControl.InputItem { TypeName = "int", Description = "Count", Value = 3 };
			MultiInputControl.InputItem flag = new MultiInputControl.InputItem { TypeName = "bool", Description = "Enabled", Value = true };
			MultiInputControl.InputItem text = new MultiInputControl.InputItem { TypeName = "string", Description = "Name", Value = "abc" };
			inputs.Items = new MultiInputControl.InputItem[] { number, count, flag, text };
			Assert.Equal(4, inputs.Controls.Count);
			Assert.IsType<DoubleInputControl>(number.Tag);
			MultiInputControl.InputItem[] values = inputs.Items;
			Assert.Equal(2.0, values[0].Value);
			Assert.Equal(3, values[1].Value);
			Assert.Equal(true, values[2].Value);
			Assert.Equal("abc", values[3].Value);
		}

		[Fact]
		public void J44_ExceptionInfoDialogShowsTheError()
		{
			Exception error;
			// Thrown and caught here so that the stack trace, which the details must show, names
			// this test method.
			try { throw new InvalidOperationException("outer", new IOException("inner cause")); }
			catch (Exception ex) { error = ex; }
			ExceptionInfoForm form = new ExceptionInfoForm(new ExceptionInfo(error));
			form.TitleText = "The script caused an error!";
			Assert.Contains("System.IO.IOException: inner cause", form.Details);
			Assert.Contains("J44_ExceptionInfoDialogShowsTheError", form.Details);
			form.Dispose();
		}

		[Fact]
		public void J27_ConsoleKeepsTheNewestOutputWhenItFillsUp()
		{
			DoasUI.Docking.Console console = new DoasUI.Docking.Console();
			console.Write(new string('a', 4000));
			console.Write(new string('b', 13000));
			// 17000 characters are written. The check needs the whole b run plus at least the last
			// a, so older text may be dropped from the front.
			Assert.EndsWith("a" + new string('b', 13000), console.Text);
			console.Dispose();

			// output arriving while the user types elsewhere leaves the focus where it is
			using (Form form = new Form())
			{
				TextBox other = new TextBox();
				console = new DoasUI.Docking.Console();
				console.Top = 40;
				form.Controls.Add(other);
				form.Controls.Add(console);
				form.Show();
				other.Focus();
				Application.DoEvents();
				console.Write(new string('c', 4000));
				Application.DoEvents();
				Assert.True(other.Focused);
			}
		}

		[Fact]
		public void J32_EditStartsTheConfiguredEditor()
		{
			string dir = Scratch("editor");
			string record = Path.Combine(dir, "opened");
			string editor = Path.Combine(dir, "editor.sh");
			// The editor script writes its first argument to the record file, which shows the path
			// that the edit button passed.
			File.WriteAllText(editor, "#!/bin/sh\necho \"$1\" > " + record + "\n");
			File.SetAttributes(editor, (FileAttributes)((int)File.GetAttributes(editor) | 0x80000000 | (0755 << 16)));
			System.Diagnostics.Process.Start("chmod", "+x " + editor).WaitForExit();

			IConfiguration config = ConfigurationFactory.CreateConfiguration(typeof(ScriptControl).Assembly);
			config.Section = "ScriptControl";
			config.SetString("JScriptEditor", editor);
			ScriptControl control = new ScriptControl();
			// The space in the file name checks that the path reaches the editor as one argument.
			string script = Path.Combine(dir, "my script.js");
			Field<ComboBox>(control, "comboBoxScript").Text = script;
			Field<Button>(control, "buttonEdit").PerformClick();
			// The editor runs as a separate process, so the test polls for the record file up to
			// 50 times at 100 ms, about five seconds.
			for (int i = 0; i < 50 && !File.Exists(record); i++)
				Thread.Sleep(100);
			Assert.Equal(script, File.ReadAllText(record).Trim());
			config.SetString("JScriptEditor", "");
		}
	}
}
