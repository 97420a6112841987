/*
 * Builds the program's main window and runs it. Each spectrum in the Specbar workspace gets a tab
 * page with its own SpectrumChart, and pages are made, removed and selected as the workspace
 * collection raises its events. Those events and status messages may arrive on other threads, so
 * each handler first re-posts itself to the window's thread. A flag shared by the handlers marks
 * page changes made by code, so only a tab the user picks sets Specbar.CurrentSpectrum. Closing
 * unhooks the handlers and disposes the panels, and Main shows any window-thread error nothing
 * caught in a dialog.
 */
using System;
using System.Windows.Forms;
using Crownwood.Magic.Docking;
using DoasCore.HMI;
using DoasCore.Spectra;
using DoasUI.Chart;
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
		// one page per workspace spectrum, with its own SpectrumChart of it and its multi-charts
		private TabControl tabSpectra = new TabControl();
		/// <summary>
		/// True only while code adds, removes or selects a page, so OnPageSelected does not take
		/// the SelectedIndexChanged this raises for the user's choice.
		/// </summary>
		private bool bChangingPages;
		private PropertyGrid gridSpectrum = new PropertyGrid();
		private PropertyGrid gridStatistics = new PropertyGrid();
		private PropertyGrid gridFitResults = new PropertyGrid();

		public MainForm()
		{
			Text = "DOAS";
			Size = new System.Drawing.Size(1024, 768);

			MenuItem menuCalibration = new MenuItem("&Calibration Assistant...", new EventHandler(OnCalibrationAssistant));
			Menu = new MainMenu(new MenuItem[] { new MenuItem("&Tools", new MenuItem[] { menuCalibration }) });

			tabSpectra.Dock = DockStyle.Fill;
			tabSpectra.SelectedIndexChanged += new EventHandler(OnPageSelected);
			// WinForms docks the controls added last first, so this Fill area, added before the
			// bottom-docked controls, gets only the room they leave.
			Controls.Add(tabSpectra);
			logoDisplay = new Info.LogoDisplay();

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
			dockingManager.Contents.Add(PropertiesPanel(), "Properties");
			dockingManager.Contents.Add(logoDisplay, "Status");
			quickScripts.ScriptControl = scriptControl;
			// With `as`, a created device that is not an IADC gives null, and the ADC panel then
			// gets a null Device.
			adcControl.Device = DoasCore.Device.Device.Create() as DoasCore.Device.IADC;

			UserInterfaceWriter.StatusChangedEvent += new HMIMessageHandler(OnStatusChanged);
			Specbar.Spectra.SpectraAddedEvent += new SpectraEventHandler(OnSpectrumAdded);
			Specbar.Spectra.SpectraRemovedEvent += new SpectraEventHandler(OnSpectrumRemoved);
			Specbar.Spectra.SpectraPrimaryChangedEvent += new SpectraEventHandler(OnPrimaryChanged);
			// Spectra already in the workspace raised no added event for this form, so their pages
			// are made here through the same handler.
			foreach (ISpectrum spec in Specbar.Spectra.Values)
				OnSpectrumAdded(Specbar.Spectra, spec.ObjectKey, spec);
		}

		// the selected spectrum, its statistics and fit results, and its prioritized properties
		private Control PropertiesPanel()
		{
			// A static setting, so it applies to every PriotizedSpectrumPropertyTab; it is set
			// before the tab type is added to the spectrum grid.
			Tools.PriotizedSpectrumPropertyTab.PropertiesOrder = new string[] {
				"Name", "NChannel", "Max", "Min", "Average", "Marker", "MathLow", "MathHigh", "StartDateAndTime", "NumScans", "ExposureTime" };
			gridSpectrum.PropertyTabs.AddTabType(typeof(Tools.PriotizedSpectrumPropertyTab));
			TabControl tabs = new TabControl();
			foreach (PropertyGrid grid in new PropertyGrid[] { gridSpectrum, gridStatistics, gridFitResults })
			{
				TabPage page = new TabPage(grid == gridSpectrum ? "Spectrum" : grid == gridStatistics ? "Statistics" : "Fit Results");
				grid.Dock = DockStyle.Fill;
				page.Controls.Add(grid);
				tabs.TabPages.Add(page);
			}
			return tabs;
		}

		private void OnSpectrumAdded(ISpectraCollection scSender, string szKey, ISpectrum specData)
		{
			// Collection events may be raised on a script or worker thread, but controls may only
			// be touched on the thread that made them.
			if (InvokeRequired)
			{
				// BeginInvoke queues the same call with the same arguments on the window's thread
				// and returns at once, so the raising thread does not wait.
				BeginInvoke(new SpectraEventHandler(OnSpectrumAdded), new object[] { scSender, szKey, specData });
				return;
			}
			SpectrumChart chart = new SpectrumChart();
			chart.Dock = DockStyle.Fill;
			chart.AddSpectrumChart(specData, true);
			chart.SelectedSpectrumChangedEvent += new SpectrumChart.SpectrumChartChanged(OnSelectedSpectrumChanged);
			TabPage page = new TabPage(szKey);
			page.Tag = specData;
			page.Controls.Add(chart);
			// Adding the first page selects it and raises SelectedIndexChanged, which without the
			// flag would make the new spectrum current.
			bChangingPages = true;
			tabSpectra.TabPages.Add(page);
			bChangingPages = false;
		}

		private void OnSpectrumRemoved(ISpectraCollection scSender, string szKey, ISpectrum specData)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SpectraEventHandler(OnSpectrumRemoved), new object[] { scSender, szKey, specData });
				return;
			}
			TabPage page = PageOf(specData);
			// An unknown spectrum has no page and is ignored; otherwise the chart is the only
			// control OnSpectrumAdded puts on a page, so it sits at index 0.
			if (page == null)
				return;
			((SpectrumChart)page.Controls[0]).RemoveAllSpectrumCharts();
			bChangingPages = true;
			tabSpectra.TabPages.Remove(page);
			bChangingPages = false;
			// Removing a page from the TabControl does not dispose it; disposing it here disposes
			// its chart as well.
			page.Dispose();
		}

		private void OnPrimaryChanged(ISpectraCollection scSender, string szKey, ISpectrum specData)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SpectraEventHandler(OnPrimaryChanged), new object[] { scSender, szKey, specData });
				return;
			}
			TabPage page = PageOf(specData);
			if (page != null)
			{
				bChangingPages = true;
				// Selecting by code raises SelectedIndexChanged, which the flag keeps from setting
				// Specbar.CurrentSpectrum again.
				tabSpectra.SelectedTab = page;
				bChangingPages = false;
			}
			// Runs even when no page holds the spectrum; a null spectrum clears all three grids.
			ShowProperties(specData);
		}

		private TabPage PageOf(ISpectrum specData)
		{
			// Tag and the spectrum are compared by reference, so only the very object added finds
			// its page; null means no page holds it.
			foreach (TabPage page in tabSpectra.TabPages)
				if (page.Tag == specData)
					return page;
			return null;
		}

		// only a page the user chooses makes its spectrum current
		private void OnPageSelected(object sender, EventArgs e)
		{
			if (!bChangingPages && tabSpectra.SelectedTab != null)
				Specbar.CurrentSpectrum = (ISpectrum)tabSpectra.SelectedTab.Tag;
		}

		private void OnSelectedSpectrumChanged(ISpectrum specData)
		{
			Specbar.CurrentSpectrum = specData;
			ShowProperties(specData);
		}

		private void ShowProperties(ISpectrum specData)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SpectrumChangedEventHandler(ShowProperties), new object[] { specData });
				return;
			}
			gridSpectrum.SelectedObject = specData;
			gridStatistics.SelectedObject = specData == null ? null : new Tools.SpectrumStatistics(specData);
			gridFitResults.SelectedObject = specData == null ? null : new Tools.SpectrumFitResults(specData);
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
			// ShowDialog does not dispose a form when it closes; the using block does, once the
			// assistant is closed.
			using (Tools.CalibrationAssistant assistant = new Tools.CalibrationAssistant())
				assistant.ShowDialog(this);
		}

		/// <summary>
		/// The hidden progress panel's window is made here, on the main window's thread, so that
		/// progress from a script or worker thread is marshalled to it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Reading Handle creates the window even while the control is hidden; only that effect
			// is wanted, and it comes before base.OnLoad raises Load.
			IntPtr progressWindow = progressBar.Handle;
			base.OnLoad(e);
		}

		/// <summary>
		/// The panels save their settings when they are disposed.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// A new delegate for the same method and target equals the one added, so -= removes
			// it.
			UserInterfaceWriter.StatusChangedEvent -= new HMIMessageHandler(OnStatusChanged);
			Specbar.Spectra.SpectraAddedEvent -= new SpectraEventHandler(OnSpectrumAdded);
			Specbar.Spectra.SpectraRemovedEvent -= new SpectraEventHandler(OnSpectrumRemoved);
			Specbar.Spectra.SpectraPrimaryChangedEvent -= new SpectraEventHandler(OnPrimaryChanged);
			console.RestoreSystemConsole();
			foreach (Control panel in new Control[] { scriptControl, quickScripts, spectrographControl, adcControl, fitSequence, progressBar, console, tabSpectra })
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
			// errors nothing catches on the window's thread (e.g. the licence error of a new script)
			// are shown, and the program stays open
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);
			Application.Run(new MainForm());
		}

		private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			// GetBaseException gives the innermost exception of the InnerException chain, so the
			// dialog shows the cause rather than a wrapper such as TargetInvocationException.
			new DoasCore.Utils.ExceptionHandling.ExceptionInfoForm(new DoasCore.Utils.ExceptionHandling.ExceptionInfo(e.Exception.GetBaseException())).ShowDialog();
		}
	}
}
