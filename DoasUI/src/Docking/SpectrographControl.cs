/*
 * A docked panel that lists the configured spectrographs, shows the chosen one's settings in a
 * property grid, and runs initialization, dummy readout and scans without blocking the UI. The
 * device list comes from the subkeys of the machine-level "Spectrograph" section. The chosen
 * device key, scan count and exposure time are stored in user configuration. Every device action
 * first claims the busy flag through StartAction, then starts a background thread that works on a
 * Clone of specDevice, copies the clone's settings back, refreshes the grid and releases the flag
 * through StopAction. Dialogs raised from those threads are marshalled to the UI thread with
 * Invoke.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DoasUI.Docking
{
	/// <summary>
	/// Docked control for selecting and operating the spectrograph.
	/// </summary>
	public class SpectrographControl : UserControl
	{
		#region Form Controls
		private System.Windows.Forms.ComboBox comboBoxDevice;
		private System.Windows.Forms.Button buttonScan;
		private System.Windows.Forms.Button buttonAutoScan;
		private System.Windows.Forms.Button buttonAutoScanStop;
		private System.Windows.Forms.Button buttonInitialize;
		/// <summary>
		/// Set by the Stop button and polled by the AutoScan loop, which runs on the UI thread.
		/// </summary>
		private bool AutoScanStop=false;
		/// <summary>
		/// The device shown in the grid; it is null after a failed creation, and every action
		/// checks it before use.
		/// </summary>
		private DoasCore.Device.ISpectrograph specDevice=null;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonDummyReadout;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		/// <summary>
		/// Set and cleared under lock(this) in StartAction and StopAction; the AutoScan loop also
		/// reads it to wait until the running scan ends.
		/// </summary>
		private bool bActionRunning=false;
		private System.Windows.Forms.CheckBox autoDummyReadout;
		private System.Windows.Forms.CheckBox autoRescale;
		#endregion
		/// <summary>
		/// Result of the last Scan call inside the AutoScan loop; false ends the loop.
		/// </summary>
		private bool bScanReturn=true;
		private System.Windows.Forms.SplitContainer scAutoScan;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpectrographControl()
		{
			InitializeComponent();
			confUserDevice.Section="Device";
			confUser.Section="Parameters";
			confMachineDevice.Section="Spectrograph";

			// Restores the saved checkbox states, using the designer values when nothing is stored
			// yet.
			autoDummyReadout.Checked=confUser.GetBoolean("AutomaticDummyReadoutChecked",autoDummyReadout.Checked);
			autoRescale.Checked=confUser.GetBoolean("AutomaticRescaleChecked",autoRescale.Checked);

			string[] keys=confMachineDevice.SubKeys;
			// Each subkey is one configured spectrograph.
			foreach(string key in keys)
				comboBoxDevice.Items.Add(DeviceName(key));

			// UpdateDeviceInfo must run first, because UpdateScanInfo does nothing while
			// specDevice is null.
			UpdateDeviceInfo();
			UpdateScanInfo();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// User-level store holding the selected device key ("Spectrograph"), NumScans and
		/// ExposureTime.
		/// </summary>
		private DoasCore.Utils.IConfiguration confUserDevice=DoasCore.Utils.ConfigurationFactory.CreateConfiguration(typeof(DoasCore.Device.Spectrograph).Assembly);		
		private DoasCore.Utils.IConfiguration confUser=DoasCore.Utils.ConfigurationFactory.CreateConfiguration(typeof(DoasUI.MainForm).Assembly);
		/// <summary>
		/// Machine-level store whose "Spectrograph" section holds one subkey per device; DeviceName
		/// temporarily changes its Section.
		/// </summary>
		private DoasCore.Utils.IConfiguration confMachineDevice=DoasCore.Utils.ConfigurationFactory.CreateConfiguration(DoasCore.Utils.ConfigurationBase.LocalMachine, typeof(DoasCore.Device.Spectrograph).Assembly);		
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxDevice = new System.Windows.Forms.ComboBox();
			this.buttonScan = new System.Windows.Forms.Button();
			this.buttonInitialize = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonDummyReadout = new System.Windows.Forms.Button();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.autoDummyReadout = new System.Windows.Forms.CheckBox();
			this.buttonAutoScan = new System.Windows.Forms.Button();
			this.buttonAutoScanStop = new System.Windows.Forms.Button();
			this.autoRescale = new System.Windows.Forms.CheckBox();
			this.scAutoScan = new System.Windows.Forms.SplitContainer();
			this.scAutoScan.Panel1.SuspendLayout();
			this.scAutoScan.Panel2.SuspendLayout();
			this.scAutoScan.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxDevice
			// 
			this.comboBoxDevice.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDevice.Location = new System.Drawing.Point(8, 16);
			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.Size = new System.Drawing.Size(176, 21);
			this.comboBoxDevice.TabIndex = 1;
			this.comboBoxDevice.SelectionChangeCommitted += new System.EventHandler(this.comboBoxDevice_SelectionChangeCommitted);
			// 
			// buttonScan
			// 
			this.buttonScan.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonScan.Location = new System.Drawing.Point(8, 340);
			this.buttonScan.Name = "buttonScan";
			this.buttonScan.Size = new System.Drawing.Size(176, 24);
			this.buttonScan.TabIndex = 3;
			this.buttonScan.Text = "Scan";
			this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
			// 
			// buttonInitialize
			// 
			this.buttonInitialize.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonInitialize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonInitialize.Location = new System.Drawing.Point(8, 412);
			this.buttonInitialize.Name = "buttonInitialize";
			this.buttonInitialize.Size = new System.Drawing.Size(176, 24);
			this.buttonInitialize.TabIndex = 3;
			this.buttonInitialize.Text = "Initialize";
			this.buttonInitialize.Click += new System.EventHandler(this.buttonInitialize_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Device:";
			// 
			// buttonDummyReadout
			// 
			this.buttonDummyReadout.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDummyReadout.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDummyReadout.Location = new System.Drawing.Point(8, 388);
			this.buttonDummyReadout.Name = "buttonDummyReadout";
			this.buttonDummyReadout.Size = new System.Drawing.Size(176, 24);
			this.buttonDummyReadout.TabIndex = 3;
			this.buttonDummyReadout.Text = "Dummy Readout";
			this.buttonDummyReadout.Click += new System.EventHandler(this.buttonDummyReadout_Click);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid1.Location = new System.Drawing.Point(8, 40);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.Size = new System.Drawing.Size(176, 250);
			this.propertyGrid1.TabIndex = 5;
			this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
			// 
			// autoDummyReadout
			// 
			this.autoDummyReadout.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.autoDummyReadout.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.autoDummyReadout.Location = new System.Drawing.Point(8, 298);
			this.autoDummyReadout.Name = "autoDummyReadout";
			this.autoDummyReadout.Size = new System.Drawing.Size(176, 16);
			this.autoDummyReadout.TabIndex = 6;
			this.autoDummyReadout.Text = "Auto. Dummy Readout";
			this.autoDummyReadout.CheckedChanged += new System.EventHandler(this.autoDummyReadout_CheckedChanged);
			// 
			// buttonAutoScan
			// 
			this.buttonAutoScan.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonAutoScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAutoScan.Location = new System.Drawing.Point(0, 0);
			this.buttonAutoScan.Name = "buttonAutoScan";
			this.buttonAutoScan.Size = new System.Drawing.Size(88, 24);
			this.buttonAutoScan.TabIndex = 3;
			this.buttonAutoScan.Text = "AutoScan";
			this.buttonAutoScan.Click += new System.EventHandler(this.buttonAutoScan_Click);
			// 
			// buttonAutoScanStop
			// 
			this.buttonAutoScanStop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonAutoScanStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAutoScanStop.Location = new System.Drawing.Point(0, 0);
			this.buttonAutoScanStop.Name = "buttonAutoScanStop";
			this.buttonAutoScanStop.Size = new System.Drawing.Size(87, 24);
			this.buttonAutoScanStop.TabIndex = 3;
			this.buttonAutoScanStop.Text = "Stop";
			this.buttonAutoScanStop.Click += new System.EventHandler(this.buttonAutoScanStop_Click);
			// 
			// autoRescale
			// 
			this.autoRescale.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.autoRescale.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.autoRescale.Location = new System.Drawing.Point(8, 319);
			this.autoRescale.Name = "autoRescale";
			this.autoRescale.Size = new System.Drawing.Size(176, 16);
			this.autoRescale.TabIndex = 7;
			this.autoRescale.Text = "AutoScan: Don\'t rescale";
			this.autoRescale.UseVisualStyleBackColor = true;
			// 
			// scAutoScan
			// 
			this.scAutoScan.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.scAutoScan.Location = new System.Drawing.Point(8, 364);
			this.scAutoScan.Name = "scAutoScan";
			// 
			// scAutoScan.Panel1
			// 
			this.scAutoScan.Panel1.Controls.Add(this.buttonAutoScan);
			// 
			// scAutoScan.Panel2
			// 
			this.scAutoScan.Panel2.Controls.Add(this.buttonAutoScanStop);
			this.scAutoScan.Size = new System.Drawing.Size(176, 24);
			this.scAutoScan.SplitterDistance = 88;
			this.scAutoScan.SplitterWidth = 1;
			this.scAutoScan.TabIndex = 8;
			// 
			// SpectrographControl
			// 
			this.Controls.Add(this.autoRescale);
			this.Controls.Add(this.autoDummyReadout);
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.buttonScan);
			this.Controls.Add(this.buttonDummyReadout);
			this.Controls.Add(this.comboBoxDevice);
			this.Controls.Add(this.buttonInitialize);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.scAutoScan);
			this.Name = "SpectrographControl";
			this.Size = new System.Drawing.Size(192, 446);
			this.scAutoScan.Panel1.ResumeLayout(false);
			this.scAutoScan.Panel2.ResumeLayout(false);
			this.scAutoScan.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion



		protected delegate bool UpdateDeviceCallback();

		/// <summary>
		/// Creates the device for the stored key (default "Acton") and selects its name in the
		/// combo box. On failure it clears the grid and specDevice, shows the exception dialog and
		/// returns false. Calls from other threads are redirected to the UI thread, and the result
		/// is passed back.
		/// </summary>
		private bool UpdateDeviceInfo()
		{
			if (this.InvokeRequired)
			{
				object result=this.Invoke(new UpdateDeviceCallback(UpdateDeviceInfo));
				return (bool) result;
			}

			string device=confUserDevice.GetString("Spectrograph","Acton");
			string name=DeviceName(device);
			comboBoxDevice.SelectedItem=name;
			try
			{
				specDevice=DoasCore.Device.Spectrograph.CreateSpectrograph(device);
				propertyGrid1.SelectedObject=specDevice;
				return true;
			}
			catch(System.Exception e)
			{
				propertyGrid1.SelectedObject=null;
				specDevice=null;
				System.Exception newException=new Exception("The currently selected spectrograph " +name+" could not be initialized! Maybe there are some components missing or the device is not installed properly. Please select another device.",e);
				DoasCore.Utils.ExceptionHandling.ExceptionInfo info=new DoasCore.Utils.ExceptionHandling.ExceptionInfo(newException);
				DoasCore.Utils.ExceptionHandling.ExceptionInfoForm infoform=new DoasCore.Utils.ExceptionHandling.ExceptionInfoForm(info);
				infoform.ShowDialog();
				return false;
			}
		}

		/// <summary>
		/// Applies the stored NumScans (default 1) and ExposureTime (default 1000) to the device,
		/// then reassigns the grid so it redisplays them.
		/// </summary>
		private void UpdateScanInfo()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(UpdateScanInfo));
				return;
			}

			if (specDevice!=null)
			{
				int numScans=confUserDevice.GetInt32("NumScans",1);
				double exposure=confUserDevice.GetDouble("ExposureTime",1000);

				specDevice.NumScans=numScans;
				specDevice.ExposureTime=exposure;

				propertyGrid1.SelectedObject=specDevice;
			}
		}

		/// <summary>
		/// Finds the key whose DeviceName matches the chosen entry; if two keys share a name, the
		/// first one wins. It stores that key and remembers the previous one. If creating the new
		/// device fails, the previous key is written back and recreated: for example, choosing a
		/// device that throws restores "Acton" if that was stored. With no match, currKey stays
		/// null and the stored device is only recreated.
		/// </summary>
		private void comboBoxDevice_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			string currName=(string) comboBoxDevice.SelectedItem;
			string currKey=null;

			// The subkeys must be read from the base section.
			confMachineDevice.Section="Spectrograph";
			string[] keys=confMachineDevice.SubKeys;

			foreach(string key in keys)
			{
				if (DeviceName(key)==currName)
				{
					currKey=confUserDevice.GetString("Spectrograph","Acton");
					confUserDevice.SetString("Spectrograph",key);
					break;
				}
			}

			if (!UpdateDeviceInfo() && currKey!=null)
			{
				confUserDevice.SetString("Spectrograph",currKey);
				UpdateDeviceInfo();
			}

		}

		// The name a configured spectrograph is listed under: its Name, or its key when the Name is
		// empty or missing, so every entry is listed. The base section is restored afterwards.
		private string DeviceName(string key)
		{
			confMachineDevice.Section="Spectrograph\\"+key;
			string name=confMachineDevice.GetString("Name",null);
			confMachineDevice.Section="Spectrograph";
			return (name==null || name=="") ? key : name;
		}

		// Shows an error message box, made and shown on the panel's thread; the device thread waits for it
		private void ShowError(string szError)
		{
			this.Invoke(new MethodInvoker(delegate { MessageBox.Show(szError,"PDA / Spectrograph",MessageBoxButtons.OK,MessageBoxIcon.Error); }));
		}

		// Shows the error of a device action in the exception dialog, made and shown on the panel's
		// thread; the device thread waits for it
		private void ShowDeviceError(System.Exception e)
		{
			this.Invoke(new MethodInvoker(delegate
			{
				DoasCore.Utils.ExceptionHandling.ExceptionInfo info=new DoasCore.Utils.ExceptionHandling.ExceptionInfo(new DoasCore.Device.DeviceNotPresent(e));
				DoasCore.Utils.ExceptionHandling.ExceptionInfoForm infoform=new DoasCore.Utils.ExceptionHandling.ExceptionInfoForm(info);
				infoform.ShowDialog();
			}));
		}

		/// <summary>
		/// Runs on a worker thread. Settings are copied back even when Initialize returns false.
		/// StopAction is reached after a null device, a failure or an exception alike, so the busy
		/// flag is always released.
		/// </summary>
		private void buttonInitializeCallback()
		{
			if (specDevice!=null)
			{
				try
				{
					DoasCore.Device.ISpectrograph newSpec=(DoasCore.Device.ISpectrograph) specDevice.Clone();

					if (!newSpec.Initialize())
					{
						ShowError("An error occured during initialization of the device!");
					}
					else
						this.Invoke(new MethodInvoker(delegate { MessageBox.Show("Initialization was successful!","Spectrograph",MessageBoxButtons.OK,MessageBoxIcon.Information); }));

					specDevice.CopySettings(newSpec);
				
					UpdateScanInfo();
				}
				catch(System.Exception e)
				{
					ShowDeviceError(e);
				}

			}

			StopAction();
		}

		/// <summary>
		/// Returns true when the worker thread was started, not when initialization succeeded. It
		/// returns false only when another action holds the busy flag.
		/// </summary>
		public bool Initialize()
		{
			if (!StartAction())
			{
			
				MessageBox.Show("Another device action is already active! Please wait until the current scan or initialization is finished.","Spectrograph",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}

			System.Threading.Thread newThread=new System.Threading.Thread(new System.Threading.ThreadStart(buttonInitializeCallback));
			// Background threads do not keep the process alive when the application exits.
			newThread.IsBackground=true;
			newThread.Start();
			return true;
		}
		
		private void buttonInitialize_Click(object sender, System.EventArgs e)
		{
			Initialize();
		}

		/// <summary>
		/// Scans into Specbar.CurrentSpectrum using the device's NumScans and ExposureTime. A
		/// failed automatic dummy readout is reported, but the scan still runs. Without a device or
		/// a current spectrum, the method only releases the busy flag.
		/// </summary>
		private void buttonScanCallback()
		{
			if (specDevice!=null && DoasCore.Spectra.Specbar.CurrentSpectrum != null)
			{
				try
				{
					DoasCore.Device.ISpectrograph newSpec=(DoasCore.Device.ISpectrograph) specDevice.Clone();

					if (autoDummyReadout.Checked && !newSpec.DummyReadout())
					{
						ShowError("Error during dummy readout.");
					}

					if (!newSpec.Scan(DoasCore.Spectra.Specbar.CurrentSpectrum,specDevice.NumScans,specDevice.ExposureTime))
					{
						ShowError("Error during scanning.");
					}

					specDevice.CopySettings(newSpec);
					UpdateScanInfo();
				}
				catch(System.Exception e)
				{
					ShowDeviceError(e);
				}
			}
			StopAction();
		}

		private void buttonScan_Click(object sender, System.EventArgs e)
		{
			// A single scan always switches the Y axis back to Auto.
			AutoScanRescale(false);
			Scan();
		}

		/// <summary>
		/// Refuses to start when "don't rescale" is checked and the spectrum's Max is 0, since the
		/// fixed range would then be 0 to 0. The loop runs on the UI thread, and DoEvents keeps the
		/// Stop button and the workers' Invoke calls serviced. Scan returns as soon as its thread
		/// starts, so the loop spins until bActionRunning clears and then starts the next scan.
		/// </summary>
		private void buttonAutoScan_Click(object sender, System.EventArgs e)
		{

			// Check  that no rescaling will be performed because the range has not yet been defined

			if ( (autoRescale.Checked) && (DoasCore.Spectra.Specbar.CurrentSpectrum!=null) 
				&& ( DoasCore.Spectra.Specbar.CurrentSpectrum.Max==0.0 ) )
			{
				MessageBox.Show("You chose the AutoScan-mode and no rescaling. \n Please first define a range for the Y-axis. \n You can do this by performing a single scan.","AutoScan-mode: Y-axis range undefined",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			else
			{
				
				AutoScanStop=false;
				bScanReturn = true;

				// The axis range is fixed once, from the spectrum as it stands before the first
				// scan of the loop.
				AutoScanRescale(autoRescale.Checked);

				while(!AutoScanStop && bScanReturn)
				{
					if (!bActionRunning)
					{
						bScanReturn = Scan();
					}
					Application.DoEvents();
				}
			}
		}

		private void buttonAutoScanStop_Click(object sender, System.EventArgs e)
		{
			AutoScanStop=true;
		}

		/// <summary>
		/// Saves the current NumScans and ExposureTime to user configuration before starting, so
		/// UpdateScanInfo reapplies the same values afterwards.
		/// </summary>
		public bool Scan()
		{

			if (!StartAction())
			{
				MessageBox.Show("Another device action is already active! Please wait until the current scan or initialization is finished.","Spectrograph",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}

			if (specDevice!=null)
			{
				confUserDevice.SetInt32("NumScans",specDevice.NumScans);
				confUserDevice.SetDouble("ExposureTime",specDevice.ExposureTime);
			}

			System.Threading.Thread newThread=new System.Threading.Thread(new System.Threading.ThreadStart(buttonScanCallback));
			newThread.IsBackground=true;
			newThread.Start();
			return true;
		}

		/// <summary>
		/// Needs a non-null specDevice. The new values are saved by Scan().
		/// </summary>
		public bool Scan(int iNumScans, double fExposureTime)
		{
			specDevice.NumScans=iNumScans;
			specDevice.ExposureTime=fExposureTime;
			return Scan();
		}

		private void buttonDummyReadoutCallback()
		{
			if (specDevice!=null)
			{
				try
				{
					DoasCore.Device.ISpectrograph newSpec=(DoasCore.Device.ISpectrograph) specDevice.Clone();
					if (!newSpec.DummyReadout())
					{
						ShowError("Error during dummy readout.");
					}

					specDevice.CopySettings(newSpec);
					UpdateScanInfo();
				}
				catch(System.Exception e)
				{
					ShowDeviceError(e);
				}
			}
			StopAction();
		}

		/// <summary>
		/// Returns true when the thread was started; the readout result is reported only through
		/// ShowError.
		/// </summary>
		public bool DummyReadout()
		{
			if (!StartAction())
			{
				MessageBox.Show("Another device action is already active! Please wait until the current scan or initialization is finished.","Spectrograph",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			System.Threading.Thread newThread=new System.Threading.Thread(new System.Threading.ThreadStart(buttonDummyReadoutCallback));
			newThread.IsBackground=true;
			newThread.Start();
			return true;
		}

		private void buttonDummyReadout_Click(object sender, System.EventArgs e)
		{
			DummyReadout();
		}

		// These functions handle underlying threading and serialization of long running actions,
		// such as initializations, scans, etc.
		
		private bool StartAction()
		{
			// Locking makes the check and the set a single step, so two callers cannot both claim
			// the flag.
			lock(this)
			{
				if (bActionRunning)
					return false;

				bActionRunning=true;
			}

			return true;
		}

		private void StopAction()
		{
			lock(this)
			{
				bActionRunning=false;
			}
		}

		/// <summary>
		/// Writes the edited values to configuration and then reapplies them: setting NumScans to 5
		/// stores 5, and UpdateScanInfo sets 5 on the device again.
		/// </summary>
		private void propertyGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			confUserDevice.SetInt32("NumScans",specDevice.NumScans);
			confUserDevice.SetDouble("ExposureTime",specDevice.ExposureTime);
			UpdateScanInfo();
		}

		private void autoDummyReadout_CheckedChanged(object sender, System.EventArgs e)
		{
			confUser.SetBoolean("AutomaticDummyReadoutChecked",autoDummyReadout.Checked);
		}

		/// <summary>
		/// Setting this fires CheckedChanged, which saves the new state.
		/// </summary>
		public bool AutomaticDummyReadout
		{
			get
			{
				return autoDummyReadout.Checked;
			}

			set
			{
				autoDummyReadout.Checked=value;
			}
		}

		/// <summary>
		/// autoRescale has no CheckedChanged handler, so a value set here is saved only at the next
		/// Scan or AutoScan click.
		/// </summary>
		public bool AutomaticRescaling
		{
			get
			{
				return autoRescale.Checked;
			}

			set
			{
				autoRescale.Checked=value;
			}
		}

		// bDoNotRescale is true when rescaling should not be performed ...
		private void AutoScanRescale(bool bDoNotRescale)
		{

			// This is the only place where the rescale checkbox state is saved.
			confUser.SetBoolean("AutomaticRescaleChecked",autoRescale.Checked);

			// Without a current spectrum there is no axis to configure.
			if (DoasCore.Spectra.Specbar.CurrentSpectrum==null)
				return;

			if (bDoNotRescale)
			{
				// Fixed mode with the current spectrum's Max and Min freezes the axis for
				// following acquisitions.
				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxis = DoasCore.Spectra.ChartAxisMode.Fixed;
				
				// Define range for further acquisitions ..

				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxisMax=DoasCore.Spectra.Specbar.CurrentSpectrum.Max;
				// These limits stay in place for the following acquisitions until a single scan
				// resets them to Auto.
				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxisMin=DoasCore.Spectra.Specbar.CurrentSpectrum.Min;
			}
			else
			{
				// Zero limits with Auto leave the range to the chart's own scaling.
				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxis = DoasCore.Spectra.ChartAxisMode.Auto;
				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxisMax=0;
				DoasCore.Spectra.Specbar.CurrentSpectrum.ChartYAxisMin=0;
		
			}	

		}
	}
}
