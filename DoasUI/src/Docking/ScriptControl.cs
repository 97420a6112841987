/*
 * Lets the user pick a JScript file or project, run it on a worker thread, pause, resume and stop
 * it, and terminate it when stop requests go unanswered. StartScript builds the list of script
 * paths, expanding a .jsp project into one resolved path per line. It creates a fresh Script
 * object and starts RunScript through the delegate's BeginInvoke. RunScript reports errors, resets
 * spectrum event handling and returns the buttons to the stopped state. Stopping sets the static
 * StopAllScripts flag and arms a 20-second timer, and the timer decides whether to offer
 * termination. Worker-thread code reaches the controls through Invoke.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.Magic.Docking;
using DoasCore.Script;
using DoasCore.HMI;
using DoasCore.Device;
using DoasCore.Spectra;
using DoasCore.Utils;
using DoasCore.Utils.ExceptionHandling;
using System.Reflection;


namespace DoasUI.Docking
{
	/// <summary>
	/// Summary description for ScriptControl.
	/// </summary>
	public class ScriptControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox comboBoxScript;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Button buttonPause;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.OpenFileDialog openFileDialogScript;
		/// <summary>
		/// Replaced on every StartScript; the old instance is unhooked from its event and disposed
		/// first.
		/// </summary>
		private DoasCore.Script.Script dsScript;
		private IConfiguration confUser = ConfigurationFactory.CreateConfiguration(typeof(ScriptControl).Assembly);
		private UserInterfaceWriter uiMessages;
		/// <summary>
		/// Script path used in the start and stop messages; for a mini script it becomes
		/// "MiniScript" after the path array is built.
		/// </summary>
		private string szScriptFile;
		private System.IAsyncResult arExecute;
		private RunScriptRoutine cesfAsync;
		private System.Windows.Forms.Button buttonEdit;
		private Content contentOutput = null;
		private Content contentThis = null;
		private System.Windows.Forms.CheckBox checkBoxFullError;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.CheckBox checkBoxShowError;
		/// <summary>
		/// Armed by StopScript with a 20000 ms interval; while it is enabled, a stop request counts
		/// as pending.
		/// </summary>
		private System.Windows.Forms.Timer timerStopScript;
		/// <summary>
		/// Used as the dialog's file name when the script box is empty, and as its initial
		/// directory.
		/// </summary>
		private string szDefaultPath = null;

		private System.ComponentModel.IContainer components;

		private enum ScriptState
		{
			Stopped,
			Running,
			Suspended
		}

		public ScriptControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Set before the reads below so they use the ScriptControl section.
			confUser.Section = "ScriptControl";
			uiMessages = new UserInterfaceWriter();

			SetScriptButtons(ScriptState.Stopped);

			// The designer states act as defaults when a key is missing: full error reporting off,
			// error dialog on.
			checkBoxFullError.Checked = confUser.GetBoolean("FullErrorReporting", checkBoxFullError.Checked);
			checkBoxShowError.Checked = confUser.GetBoolean("ShowExceptionDialog", checkBoxShowError.Checked);

			// Entries are added in stored order, so the first saved path becomes the top entry
			// again.
			string[] scripts = confUser.GetStringArray("Scripts", new string[0]);
			foreach (string script in scripts)
			{
				comboBoxScript.Items.Add(script);
			}

			// Only the box text is restored; no list item is selected.
			comboBoxScript.Text = confUser.GetString("LastScript", "");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Settings are written back only on a disposing call; an empty list is saved as an
				// empty array.
				confUser.SetBoolean("FullErrorReporting", checkBoxFullError.Checked);
				confUser.SetBoolean("ShowExceptionDialog", checkBoxShowError.Checked);

				string[] scripts = new string[comboBoxScript.Items.Count];
				comboBoxScript.Items.CopyTo(scripts, 0);
				// Only the first MaxDropDownItems entries (the most recent) are persisted. With 12
				// items and MaxDropDownItems 8, the copy starts at index 0 and saves items 0..7; an
				// empty list saves an empty array.
				string[] savedScripts = new string[Math.Min(comboBoxScript.Items.Count, comboBoxScript.MaxDropDownItems)];
				
				Array.Copy(scripts, 0, savedScripts, 0, savedScripts.Length);
				confUser.SetStringArray("Scripts", savedScripts);

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.comboBoxScript = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonPause = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.openFileDialogScript = new System.Windows.Forms.OpenFileDialog();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.checkBoxFullError = new System.Windows.Forms.CheckBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.checkBoxShowError = new System.Windows.Forms.CheckBox();
			this.timerStopScript = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// comboBoxScript
			// 
			this.comboBoxScript.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxScript.Location = new System.Drawing.Point(3, 16);
			this.comboBoxScript.Name = "comboBoxScript";
			this.comboBoxScript.Size = new System.Drawing.Size(354, 21);
			this.comboBoxScript.TabIndex = 0;
			this.comboBoxScript.SelectionChangeCommitted += new System.EventHandler(this.comboBoxScript_SelectionChangeCommitted);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(432, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Script file:";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(360, 16);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(80, 21);
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "&Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// buttonStart
			// 
			this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonStart.Location = new System.Drawing.Point(3, 48);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(80, 21);
			this.buttonStart.TabIndex = 2;
			this.buttonStart.Text = "&Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// buttonPause
			// 
			this.buttonPause.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPause.Location = new System.Drawing.Point(83, 48);
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.Size = new System.Drawing.Size(80, 21);
			this.buttonPause.TabIndex = 2;
			this.buttonPause.Text = "&Pause";
			this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonStop.Location = new System.Drawing.Point(163, 48);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(80, 21);
			this.buttonStop.TabIndex = 2;
			this.buttonStop.Text = "S&top";
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// openFileDialogScript
			// 
			this.openFileDialogScript.DefaultExt = "js";
			this.openFileDialogScript.Filter = "JScript Files (*.js;*.jsp)|*.js;*.jsp|JScript (*.js)|*.js|JScript Project (*.jsp)" +
				"|*.jsp|All files (*.*)|*.*";
			this.openFileDialogScript.RestoreDirectory = true;
			this.openFileDialogScript.Title = "Select a script";
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonEdit.Location = new System.Drawing.Point(440, 16);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(80, 21);
			this.buttonEdit.TabIndex = 3;
			this.buttonEdit.Text = "&Edit";
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// checkBoxFullError
			// 
			this.checkBoxFullError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxFullError.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxFullError.Location = new System.Drawing.Point(337, 51);
			this.checkBoxFullError.Name = "checkBoxFullError";
			this.checkBoxFullError.Size = new System.Drawing.Size(183, 16);
			this.checkBoxFullError.TabIndex = 4;
			this.checkBoxFullError.Text = "Report full error information";
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItem1,
																						  this.menuItem2,
																						  this.menuItem3,
																						  this.menuItem5,
																						  this.menuItem4,
																						  this.menuItem6});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "&Start";
			this.menuItem1.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "&Pause";
			this.menuItem2.Click += new System.EventHandler(this.buttonPause_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "S&top";
			this.menuItem3.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "&Browse";
			this.menuItem4.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "&Edit";
			this.menuItem6.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// checkBoxShowError
			// 
			this.checkBoxShowError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxShowError.Checked = true;
			this.checkBoxShowError.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxShowError.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxShowError.Location = new System.Drawing.Point(337, 72);
			this.checkBoxShowError.Name = "checkBoxShowError";
			this.checkBoxShowError.Size = new System.Drawing.Size(183, 16);
			this.checkBoxShowError.TabIndex = 4;
			this.checkBoxShowError.Text = "Show error dialog";
			// 
			// timerStopScript
			// 
			this.timerStopScript.Interval = 20000;
			this.timerStopScript.Tick += new System.EventHandler(this.timerStopScript_Tick);
			// 
			// ScriptControl
			// 
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.checkBoxFullError);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxScript);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.buttonPause);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.checkBoxShowError);
			this.Name = "ScriptControl";
			this.Size = new System.Drawing.Size(520, 96);
			this.ResumeLayout(false);

		}
		#endregion

		#region Script Execution on a worker thread

		/// <summary>
		/// When the box is empty, DefaultPath is offered as the file name. A confirmed path is
		/// removed and reinserted at index 0, so it appears once and at the top, and it is stored
		/// as LastScript.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if ((comboBoxScript.Text == null) || (comboBoxScript.Text == ""))
			{
				openFileDialogScript.FileName = szDefaultPath;
			}
			else
			{
				openFileDialogScript.FileName = comboBoxScript.Text;
			}
			
			if (openFileDialogScript.ShowDialog() == DialogResult.OK)
			{
				if (comboBoxScript.Items.Contains(openFileDialogScript.FileName))
				{
					comboBoxScript.Items.Remove(openFileDialogScript.FileName);
				}
				comboBoxScript.Items.Insert(0, openFileDialogScript.FileName);
				comboBoxScript.Text = openFileDialogScript.FileName;
				confUser.SetString("LastScript", comboBoxScript.Text);
			}
		}
		
		/// <summary>
		/// Calling BeginInvoke on this delegate runs RunScript on a thread-pool thread.
		/// </summary>
		private delegate void RunScriptRoutine(string[] arrayScriptFile);

		/// <summary>
		/// Runs on the worker thread and blocks in ExecuteScriptFile until the script ends. An
		/// exception is either shown in a dialog or written to the console as its message only. The
		/// step after that lists structured script errors, and the last step clears the stop state
		/// and re-enables Start.
		/// </summary>
		private void RunScript(string[] arrayScriptFile)
		{
			uiMessages.WriteLine("");
			uiMessages.WriteLine("----- Starting script '" + szScriptFile + "'.");
			uiMessages.WriteLine("");

			try
			{
				// Parameterübergabe im String-Array

				try
				{
					dsScript.ExecuteScriptFile(arrayScriptFile, new string[0]);
				}
				catch(Exception ex)
				{
					// Script-Errors sind jetzt in dsScript.ScriptError
					if (checkBoxShowError.Checked)
					{
						// The dialog is made and shown on the UI thread; this thread waits for it.
						Invoke(new MethodInvoker(delegate
						{
							ExceptionInfo info = new ExceptionInfo(ex);
							ExceptionInfoForm ifc = new ExceptionInfoForm(info);
							ifc.TitleText = "The script caused an error! Click on \"Details\" to get further informations about this error. You may have a look at the Console panel, too.";
							ifc.ShowDialog();
						}));
					}
					else
					{
						System.Console.WriteLine("Error Message: " + ex.Message);
					}
				}
			}
			finally
			{
				// reset evt-handling bei den spektren
				foreach (DictionaryEntry specEntry in Specbar.Spectra)
				{
					ISpectrum spec = (ISpectrum)specEntry.Value;
					spec.ResetEventHandling();
				}
			}

			// showing the script errors
			if (dsScript.ScriptFinishedSuccessfully == false && dsScript.ScriptError != null)
			{
				uiMessages.WriteLine("");
				uiMessages.WriteLine("Script Errors:");

				for (int i=0; i<dsScript.ScriptError.Length; i++)
				{
					ScriptError scriptErr = dsScript.ScriptError[i];
					string sTxt = Environment.NewLine;

					if (scriptErr.File != null)
						sTxt += dsScript.ScriptError[i].File + " ";

					if (scriptErr.Line != -1 && scriptErr.Column != -1)
						sTxt += "(line: " + scriptErr.Line.ToString() + ", column: " + scriptErr.Column.ToString() + ") ";
					else
					{
						if (scriptErr.Line != -1)
							sTxt += "(line: " + scriptErr.Line.ToString() + ") ";
						if (scriptErr.Column != -1)
							sTxt += "(column: " + scriptErr.Column.ToString() + ") ";
					}

					if (scriptErr.Number != -1)
						sTxt += "(" + scriptErr.Number.ToString() + ") ";

					if (scriptErr.Message != null)
						sTxt += " " + scriptErr.Message;

					if (scriptErr.Description != null)
						sTxt += " - " + scriptErr.Description;

					if (scriptErr.StackTrace != null)
						sTxt += Environment.NewLine + "Stack Trace:" + Environment.NewLine + scriptErr.StackTrace;

					uiMessages.WriteLine(sTxt);
				}

				// Brings the console panel forward so the listed errors are visible.
				ShowConsoleOutput();
			}

			uiMessages.WriteLine("");
			uiMessages.WriteLine("----- Script '" + szScriptFile + "' stopped.");
			uiMessages.WriteLine("");

			// Clearing the flag and the timer ends any pending stop request, so it cannot act on a
			// later script.
			timerStopScript.Enabled = false;
			DoasCore.Script.Script.StopAllScripts = false;
			SetScriptButtons(ScriptState.Stopped);
		}
		#endregion Script Execution on a worker thread

		
		private delegate void SetScriptButtonHandler(ScriptState state);

		/// <summary>
		/// Off the UI thread, the method re-enters itself through Invoke with the state boxed in an
		/// object array. Running enables Pause and Stop, Stopped enables only Start, and Suspended
		/// enables Start, which resumes, and Stop.
		/// </summary>
		private void SetScriptButtons(ScriptState state)
		{
			// use invoke if the script button states need to be set
			if (this.InvokeRequired)
			{
				Object[] argList = new Object[1];
				argList[0] = state;
				this.Invoke(new SetScriptButtonHandler(this.SetScriptButtons), argList);
				return;
			}
			
			// no we are in the right thread so we don't need to call Invoke
			switch(state)
			{
				case ScriptState.Running:
					buttonStart.Enabled = false;
					buttonPause.Enabled = true;
					buttonStop.Enabled = true;
					break;
				case ScriptState.Stopped:
					buttonStart.Enabled = true;
					buttonPause.Enabled = false;
					buttonStop.Enabled = false;
					break;
				case ScriptState.Suspended:
					buttonStart.Enabled = true;
					buttonPause.Enabled = false;
					buttonStop.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// While a script is live, Start acts as Resume: it resumes a suspended script and shows
		/// the Running buttons. Otherwise it starts the path in the box, and an empty box does
		/// nothing.
		/// </summary>
		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			// if script were suspended
			if (IsScriptRunning)
			{
				if (dsScript.IsScriptSuspended)
				{
					dsScript.ResumeScript();
				}
			
				SetScriptButtons(ScriptState.Running);
				return;
			}
			else // start script file
			{
				if (comboBoxScript.Text == "")
					return;

				// start script file
				szScriptFile = comboBoxScript.Text;

				StartScript(szScriptFile);
			}
		}

		private void buttonPause_Click(object sender, System.EventArgs e)
		{
			// Pause only suspends a script that exists, has not finished and is not already
			// suspended.
			if (this.dsScript == null || this.dsScript.IsScriptFinished == true)
				return;

			if (this.dsScript.IsScriptSuspended == false)
			{
				this.dsScript.SuspendScript();
				SetScriptButtons(ScriptState.Suspended);
			}
		}

		private void buttonStop_Click(object sender, System.EventArgs e)
		{
			// With nothing running, Stop only resets the buttons. While the timer is armed, a
			// second request is refused, and otherwise the user must confirm.
			if (this.dsScript == null || this.dsScript.IsScriptFinished == true)
			{
				SetScriptButtons(ScriptState.Stopped);
				return;
			}

			if (this.timerStopScript.Enabled) 
			{
				MessageBox.Show("A stop request is active already!" + Environment.NewLine + "Please be patient.", "ScriptControl", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			if (MessageBox.Show("Do you really want to stop the script?", "ScriptControl", MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
				 DialogResult.Yes)
				return;

			StopScript();
		}

		/// <summary>
		/// Stops the running script. This function returns immediately and does not wait any
		/// response from the script. Therefore it does not terminate a script by force, but
		/// sends a stop command to the script.
		/// </summary>
		public void StopScript()
		{
			// send stop command
			System.Console.WriteLine("--- Trying to stop the script. Please wait...");
			// The flag is static, so it reaches every Script instance, and the script has to
			// notice it by itself.
			DoasCore.Script.Script.StopAllScripts = true;
			// If the script has still not finished when the timer ticks, the tick calls
			// TerminateScript.
			timerStopScript.Enabled = true;
		}

		/// <summary>
		/// Terminates the scripting host. It destroys the complete evaluation engine of the script. Use <see cref="StopScript"/>
		/// to try to stop script more gracefully, instead of this hard termination.
		/// The function returns immediately after the script was successfully terminated by request. The script does not
		/// gets destroyed immediatly. It takes about 1-2 minutes until the script is completely removed from memory.
		/// </summary>
		private void TerminateScript()
		{
			// The script may have finished between the timer tick and this point.
			if (dsScript.IsScriptFinished)
			{
				SetScriptButtons(ScriptState.Stopped);
				return;
			}

			// Disarming the timer marks the stop request as no longer pending, so Stop can issue a
			// new one.
			timerStopScript.Enabled = false;
			if (MessageBox.Show("The script does not respond to stop requests." + Environment.NewLine + Environment.NewLine +
										"Terminate Script?" + Environment.NewLine + Environment.NewLine +
										"NOTE: This may take upto 1-2 minutes until the application domain is completly unloaded" + Environment.NewLine +
										"CAUTION! Terminating a script may lead to an unstable system!", "Script",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (!dsScript.TerminateScript()) 
				{
					ShowError("Termination of script '" + szScriptFile + "' failed!");
				}
				else 
				{
					uiMessages.WriteLine("");
					uiMessages.WriteLine("----- Termination of script '" + szScriptFile + "' successful!");
					uiMessages.WriteLine("");
				}
			}

			// clean up if script is finished anyway
			if (dsScript.IsScriptFinished)
			{
				SetScriptButtons(ScriptState.Stopped);
				DoasCore.Script.Script.StopAllScripts = false;
			}
		}

		/// <summary>
		/// Writes the text to the message stream and also shows it in a modal error box.
		/// </summary>
		private void ShowError(string szText)
		{
			uiMessages.WriteLine(szText);
			MessageBox.Show(szText, "Script", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		
		/// <summary>
		/// The editor comes from the JScriptEditor setting, and a missing or empty value falls back
		/// to notepad.exe. The path is quoted so spaces survive, and the working directory is the
		/// script's folder. Any failure, including an invalid path, is shown as a message box.
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			if (comboBoxScript.Text == "")
				return;

			try 
			{
				string szEditor = confUser.GetString("JScriptEditor", "notepad.exe");
				if (szEditor == "")
					szEditor = "notepad.exe";

				System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo();
				processInfo.Arguments = "\"" + comboBoxScript.Text + "\"";
				processInfo.ErrorDialog = true;
				processInfo.FileName = szEditor;
				processInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(comboBoxScript.Text);

				System.Diagnostics.Process proc = System.Diagnostics.Process.Start(processInfo);
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}
		
		/// <summary>
		/// Docking content used by ShowConsoleOutput; while it is null, the console is never shown.
		/// </summary>
		public Content OutputPanel {   
			set {contentOutput = value;}
			get {return contentOutput;}
		}
		
		/// <summary>
		/// Only stored and returned here.
		/// </summary>
		public Content ScriptPanel {   
			set {contentThis = value;}
			get {return contentThis;}
		}
				
		/// <summary>
		/// Re-enters on the UI thread when needed. Exceptions from the docking manager are
		/// swallowed, so a failed show never reaches the script thread.
		/// </summary>
		private void ShowConsoleOutput()
		{
			// use invoke if the script button states need to be set
			if (this.InvokeRequired)
			{
				this.Invoke(new ActivateDockingWindow(ShowConsoleOutput));
				return;
			}

			if (this.contentOutput != null)
			{
				try
				{
					contentOutput.DockingManager.ShowContent(contentOutput);
					contentOutput.BringToFront();
				}
				catch
				{}
			}

		}

		private delegate void ActivateDockingWindow();

		/// <summary>
		/// Hooked to ScriptCompiledSuccessfulEvent in StartScript, so the console appears as soon
		/// as compilation succeeds.
		/// </summary>
		private void OnScriptCompiledSuccessful(IScript scriptSender)
		{	
			ShowConsoleOutput();
		}

		/// <summary>
		/// Retrieves if a script is running
		/// </summary>
		/// <value><see langword="true"/> if a script is running ant <see langword="false"/> otherwise. "running" here means also, that the script was compiled before.</value>
		public bool IsScriptRunning
		{
			get
			{
				// A suspended script also counts as running, since only IsScriptFinished is
				// checked.
				if (this.dsScript != null && this.dsScript.IsScriptFinished == false)
					return true;

				return false;
			}
		}
		
		/// <summary>
		/// Starts the given script
		/// </summary>
		/// <param name="szFileName">Fully-qualified path to the script or jscript project</param>
		/// <returns>If the script was started successful</returns>
		public bool StartScript(string szFileName)
		{
			if (IsScriptRunning)
				return false;

			DoasCore.Script.Script.StopAllScripts = false;
			szScriptFile = szFileName;

			// free last script
			if (this.dsScript != null) 
			{
				this.dsScript.ScriptCompiledSuccessfulEvent -= new ScriptCompiledSuccessful(OnScriptCompiledSuccessful);
				this.dsScript.Dispose();
			}
			this.dsScript = new DoasCore.Script.Script();
			this.dsScript.Culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			this.dsScript.ScriptCompiledSuccessfulEvent += new ScriptCompiledSuccessful(OnScriptCompiledSuccessful);
			this.dsScript.FullError = checkBoxFullError.Checked;

			SetScriptButtons(ScriptState.Running);

			string[] arrayScriptFile;

			// Jscript Project:
			if (DoasCore.Script.Script.IsMiniScript(szFileName) == false && System.IO.Path.GetExtension(szFileName).ToLower() == ".jsp")
			{
				try
				{
					string szPath = System.IO.Path.GetDirectoryName(szFileName) + "\\";
					System.IO.StreamReader file = System.IO.File.OpenText(szFileName);

					if (file == null)
					{
						ShowError("Error opening file '" + szFileName + "'");
						return false;
					}

					string szData = file.ReadToEnd();
					file.Close();
					
					ArrayList scriptArray = new ArrayList();

					// filling the array: cut each line and set new relative path
					arrayScriptFile = szData.Split(System.Console.Out.NewLine.ToCharArray());
					
					for (int i = 0; i < arrayScriptFile.Length; i++)
					{
						arrayScriptFile[i] = arrayScriptFile[i].Trim();

						if (arrayScriptFile[i] != null && arrayScriptFile[i] != "")
						{
							string lowerScriptFile = arrayScriptFile[i].ToLower();
							// system.js and calberia.js are always loaded from the executable's folder.
							// Other relative entries are resolved against the project file's
							// folder, and rooted paths are kept as they are.
							if (lowerScriptFile == "system.js" || lowerScriptFile == "calberia.js")
							{
								arrayScriptFile[i] = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\" + arrayScriptFile[i];
							}
							else
							{
								if (!System.IO.Path.IsPathRooted(arrayScriptFile[i]))
									arrayScriptFile[i] = System.IO.Path.Combine(szPath, arrayScriptFile[i]);
							}

							scriptArray.Add(arrayScriptFile[i]);
						}
					}

					// Holds only the non-empty, resolved entries, in file order.
					arrayScriptFile = (string[])scriptArray.ToArray(typeof(string));
				}
				catch(Exception ex)
				{
					ShowError("Project file '" + szFileName + "':\n" + ex.Message);
					return false;
				}
			}

			// Script File
			else 
			{   
				//gleich unter das 0-te element im Array
				arrayScriptFile = new string[] { szScriptFile };
				
				// The array keeps the original text; only the display name changes to
				// "MiniScript".
				if (DoasCore.Script.Script.IsMiniScript(szFileName))
					szScriptFile = "MiniScript";
			}
			
			// now execute script on spare thread
			cesfAsync = new RunScriptRoutine(RunScript);
			// Returns at once; RunScript then executes on a pool thread while the UI stays
			// responsive.
			arExecute = cesfAsync.BeginInvoke(arrayScriptFile, null, null);
	
			return true;
		}

		/// <summary>
		/// The chosen entry moves to the top of the list and is stored as LastScript.
		/// </summary>
		private void comboBoxScript_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			string selectedItem = (string)comboBoxScript.SelectedItem;
			comboBoxScript.Items.Remove(selectedItem);
			comboBoxScript.Items.Insert(0, selectedItem);
			comboBoxScript.Text = selectedItem;
			confUser.SetString("LastScript", selectedItem);
		}

		private void timerStopScript_Tick(object sender, System.EventArgs e)
		{
			// The timer fires once per request: it is disabled first, and a script that has
			// already finished needs no termination.
			timerStopScript.Enabled = false;
			if (dsScript.IsScriptFinished) return;
			TerminateScript();
		}

		public string DefaultPath
		{
			get
			{
				return szDefaultPath;
			}
			set
			{
				// The dialog also opens in this directory.
				szDefaultPath = value;
				openFileDialogScript.InitialDirectory = value;
			}
		}
	}
}
