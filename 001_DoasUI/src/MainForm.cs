using System;
using System.Windows.Forms;
using Crownwood.Magic.Docking;
using DoasCore.HMI;
using DoasUI.Docking;

namespace DoasUI
{
	/// <summary>
	/// The main window: the panels in a docking manager, the progress bar and the status display.
	/// </summary>
	public class MainForm : Form
	{
		private DockingManager dockingManager;
		private RedirectConsole console;
		private ScriptControl scriptControl;
		private QuickScripts quickScripts;
		private SpectrographControl spectrographControl;
		private ADCControl adcControl;
		private FitSequence fitSequence;
		private Tools.ProgressBar progressBar;
		private Info.LogoDisplay logoDisplay;

		public MainForm()
		{
			Text = "DOAS";
			Size = new System.Drawing.Size(1024, 768);

			MenuItem menuCalibration = new MenuItem("&Calibration Assistant...", new EventHandler(OnCalibrationAssistant));
			Menu = new MainMenu(new MenuItem[] { new MenuItem("&Tools", new MenuItem[] { menuCalibration }) });

			logoDisplay = new Info.LogoDisplay();
			logoDisplay.Dock = DockStyle.Fill;
			Controls.Add(logoDisplay);

			progressBar = new Tools.ProgressBar();
			progressBar.Dock = DockStyle.Bottom;
			progressBar.Visible = false;
			Controls.Add(progressBar);

			dockingManager = new DockingManager(this);
			console = new RedirectConsole();
			scriptControl = new ScriptControl();
			quickScripts = new QuickScripts();
			spectrographControl = new SpectrographControl();
			adcControl = new ADCControl();
			fitSequence = new FitSequence();

			scriptControl.ScriptPanel = dockingManager.Contents.Add(scriptControl, "Script");
			dockingManager.Contents.Add(quickScripts, "Quick Scripts");
			scriptControl.OutputPanel = dockingManager.Contents.Add(console, "Console");
			dockingManager.Contents.Add(spectrographControl, "Spectrograph");
			dockingManager.Contents.Add(adcControl, "ADC");
			dockingManager.Contents.Add(fitSequence, "Fit Sequence");
			quickScripts.ScriptControl = scriptControl;
			adcControl.Device = DoasCore.Device.Device.Create() as DoasCore.Device.IADC;

			UserInterfaceWriter.StatusChangedEvent += new HMIMessageHandler(OnStatusChanged);
		}

		private void OnStatusChanged(object objSender, string szStatus)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new HMIMessageHandler(OnStatusChanged), new object[] { objSender, szStatus });
				return;
			}
			logoDisplay.Status = szStatus;
		}

		private void OnCalibrationAssistant(object sender, EventArgs e)
		{
			using (Tools.CalibrationAssistant assistant = new Tools.CalibrationAssistant())
				assistant.ShowDialog(this);
		}

		/// <summary>
		/// The panels save their settings when they are disposed.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			UserInterfaceWriter.StatusChangedEvent -= new HMIMessageHandler(OnStatusChanged);
			console.RestoreSystemConsole();
			foreach (Control panel in new Control[] { scriptControl, quickScripts, spectrographControl, adcControl, fitSequence, progressBar, console })
				panel.Dispose();
			base.OnClosed(e);
		}
	}

	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
