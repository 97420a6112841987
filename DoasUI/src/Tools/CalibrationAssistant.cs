using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DoasCore.Device;
using DoasCore.Math.Fit;
using DoasCore.Spectra;
using DoasCore.Utils;
using DoasCore.Utils.ExceptionHandling;
using Crownwood.Magic.Controls;
using Crownwood.Magic.Forms;

namespace DoasUI.Tools
{
	/// <summary>
	/// Wizard to setup the lambda calibration if the calibration polynomial is not known a priori
	/// </summary>
	public class CalibrationAssistant : WizardDialog
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonAddData;
		private System.Windows.Forms.NumericUpDown numericUpDownChannel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown numericUpDownPolyOrder;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox checkBoxCurrentSpec;
		private System.Windows.Forms.CheckBox checkBoxAllSpectra;
		private System.Windows.Forms.CheckBox checkBoxDefCalib;
		private System.Windows.Forms.CheckBox checkBoxCurrentSpectrograph;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ListView listViewChannel;
		private PolynomialFunction pfCalib;
		private DiscreteFunction dfData;
		private System.Windows.Forms.Button buttonGetMarker;
		private System.Windows.Forms.ComboBox comboBoxWavelength;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.ContextMenu contextMenuList;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private Crownwood.Magic.Controls.WizardPage wizardPageSelectWavelength;
		private Crownwood.Magic.Controls.WizardPage wizardPageFitOptions;
		private Crownwood.Magic.Controls.WizardPage wizardPageValidateResult;
		private Crownwood.Magic.Controls.WizardPage wizardPageStoreResult;
		private Crownwood.Magic.Controls.WizardPage wizardPageFinished;
		private Crownwood.Magic.Controls.WizardPage wizardPageWelcome;
		private ISpectrum specCurrent = null;
		private System.ComponentModel.Container components;

		#region Constructor/Dispose
		public CalibrationAssistant()
		{
			InitializeComponent();
		}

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
		#endregion

		#region Windows Forms Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalibrationAssistant));
			this.wizardPageSelectWavelength = new Crownwood.Magic.Controls.WizardPage();
			this.comboBoxWavelength = new System.Windows.Forms.ComboBox();
			this.listViewChannel = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuList = new System.Windows.Forms.ContextMenu();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.label4 = new System.Windows.Forms.Label();
			this.numericUpDownChannel = new System.Windows.Forms.NumericUpDown();
			this.buttonAddData = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonGetMarker = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.wizardPageFitOptions = new Crownwood.Magic.Controls.WizardPage();
			this.label7 = new System.Windows.Forms.Label();
			this.numericUpDownPolyOrder = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.wizardPageValidateResult = new Crownwood.Magic.Controls.WizardPage();
			this.label9 = new System.Windows.Forms.Label();
			this.wizardPageStoreResult = new Crownwood.Magic.Controls.WizardPage();
			this.checkBoxCurrentSpec = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.checkBoxAllSpectra = new System.Windows.Forms.CheckBox();
			this.checkBoxDefCalib = new System.Windows.Forms.CheckBox();
			this.checkBoxCurrentSpectrograph = new System.Windows.Forms.CheckBox();
			this.wizardPageFinished = new Crownwood.Magic.Controls.WizardPage();
			this.label6 = new System.Windows.Forms.Label();
			this.wizardPageWelcome = new Crownwood.Magic.Controls.WizardPage();
			this.label11 = new System.Windows.Forms.Label();
			this.wizardPageSelectWavelength.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).BeginInit();
			this.wizardPageFitOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPolyOrder)).BeginInit();
			this.wizardPageValidateResult.SuspendLayout();
			this.wizardPageStoreResult.SuspendLayout();
			this.wizardPageFinished.SuspendLayout();
			this.wizardPageWelcome.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl
			// 
			this.wizardControl.Picture = ((System.Drawing.Image)(resources.GetObject("wizardControl.Picture")));
			this.wizardControl.SelectedIndex = 5;
			this.wizardControl.ShowFinishButton = Crownwood.Magic.Controls.WizardControl.Status.No;
			this.wizardControl.Size = new System.Drawing.Size(480, 342);
			this.wizardControl.Title = "Determine the calibration polynomial";
			this.wizardControl.WizardPages.AddRange(new Crownwood.Magic.Controls.WizardPage[] {
																								   this.wizardPageWelcome,
																								   this.wizardPageSelectWavelength,
																								   this.wizardPageFitOptions,
																								   this.wizardPageValidateResult,
																								   this.wizardPageStoreResult,
																								   this.wizardPageFinished});
			this.wizardControl.WizardPageEnter += new WizardControl.WizardPageHandler(this.wizardControl_WizardPageEnter);
			this.wizardControl.WizardPageLeave += new WizardControl.WizardPageHandler(this.wizardControl_WizardPageLeave);
			// 
			// wizardPageSelectWavelength
			// 
			this.wizardPageSelectWavelength.CaptionTitle = "Channel-To-Wavelength Mapping";
			this.wizardPageSelectWavelength.Controls.Add(this.comboBoxWavelength);
			this.wizardPageSelectWavelength.Controls.Add(this.listViewChannel);
			this.wizardPageSelectWavelength.Controls.Add(this.label4);
			this.wizardPageSelectWavelength.Controls.Add(this.numericUpDownChannel);
			this.wizardPageSelectWavelength.Controls.Add(this.buttonAddData);
			this.wizardPageSelectWavelength.Controls.Add(this.label1);
			this.wizardPageSelectWavelength.Controls.Add(this.label2);
			this.wizardPageSelectWavelength.Controls.Add(this.label3);
			this.wizardPageSelectWavelength.Controls.Add(this.label5);
			this.wizardPageSelectWavelength.Controls.Add(this.buttonClear);
			this.wizardPageSelectWavelength.Controls.Add(this.buttonGetMarker);
			this.wizardPageSelectWavelength.Controls.Add(this.buttonDelete);
			this.wizardPageSelectWavelength.FullPage = false;
			this.wizardPageSelectWavelength.Location = new System.Drawing.Point(0, 0);
			this.wizardPageSelectWavelength.Name = "wizardPageSelectWavelength";
			this.wizardPageSelectWavelength.Selected = false;
			this.wizardPageSelectWavelength.Size = new System.Drawing.Size(480, 213);
			this.wizardPageSelectWavelength.SubTitle = "Define a channel-to-wavelength mapping for several channels";
			this.wizardPageSelectWavelength.TabIndex = 3;
			this.wizardPageSelectWavelength.Title = "Channel-To-Wavelength Mapping";
			// 
			// comboBoxWavelength
			// 
			this.comboBoxWavelength.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.comboBoxWavelength.ItemHeight = 13;
			this.comboBoxWavelength.Items.AddRange(new object[] {
																	"HG:", "184.91", "194.17", "226.22", "237.83", "248.20", "253.65", "265.20",
																	"275.28", "280.35", "289.36", "296.73", "302.15", "312.57", "313.17", "334.15", 
																	"365.02", "365.44", "366.33", "390.64", "404.66", "407.78", "433.92", "434.75", 
																	"435.84", "491.60", "546.07", "576.96", "579.07", "", "NE", "336.99", "341.79", 
																	"344.77", "346.66", "347.26", "352.05", "359.35", "533.08", "534.11", "540.06", 
																	"585.25", "588.19", "594.48", "597.55", "603.00", "607.43", "609.62", "614.31", 
																	"616.36", "621.73", "626.65", "630.48", "633.44", "638.30", "640.23", "650.65", 
																	"653.29", "659.90", "667.83", "671.70", "692.95", "702.41", "703.24", "705.91", 
																	"717.39", "724.52", "743.89", "748.89", "753.58", "754.41", "837.76"});
			this.comboBoxWavelength.Location = new System.Drawing.Point(232, 104);
			this.comboBoxWavelength.Name = "comboBoxWavelength";
			this.comboBoxWavelength.Size = new System.Drawing.Size(96, 21);
			this.comboBoxWavelength.TabIndex = 5;
			this.comboBoxWavelength.Text = "0.00";
			// 
			// listViewChannel
			// 
			this.listViewChannel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listViewChannel.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.columnHeader1,
																							  this.columnHeader2});
			this.listViewChannel.ContextMenu = this.contextMenuList;
			this.listViewChannel.FullRowSelect = true;
			this.listViewChannel.GridLines = true;
			this.listViewChannel.LabelEdit = true;
			this.listViewChannel.Location = new System.Drawing.Point(16, 8);
			this.listViewChannel.Name = "listViewChannel";
			this.listViewChannel.Size = new System.Drawing.Size(200, 152);
			this.listViewChannel.TabIndex = 4;
			this.listViewChannel.UseCompatibleStateImageBehavior = false;
			this.listViewChannel.View = System.Windows.Forms.View.Details;
			this.listViewChannel.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewChannel_AfterLabelEdit);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Channel";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Wavelength [nm]";
			this.columnHeader2.Width = 120;
			// 
			// contextMenuList
			// 
			this.contextMenuList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemDelete});
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 0;
			this.menuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(328, 42);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "Channel";
			// 
			// numericUpDownChannel
			// 
			this.numericUpDownChannel.DecimalPlaces = 2;
			this.numericUpDownChannel.Increment = new System.Decimal(new int[] {
																				   1,
																				   0,
																				   0,
																				   65536});
			this.numericUpDownChannel.Location = new System.Drawing.Point(232, 40);
			this.numericUpDownChannel.Maximum = new System.Decimal(new int[] {
																				 100000,
																				 0,
																				 0,
																				 0});
			this.numericUpDownChannel.Name = "numericUpDownChannel";
			this.numericUpDownChannel.Size = new System.Drawing.Size(96, 23);
			this.numericUpDownChannel.TabIndex = 2;
			// 
			// buttonAddData
			// 
			this.buttonAddData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAddData.Location = new System.Drawing.Point(232, 168);
			this.buttonAddData.Name = "buttonAddData";
			this.buttonAddData.Size = new System.Drawing.Size(96, 24);
			this.buttonAddData.TabIndex = 1;
			this.buttonAddData.Text = "Add";
			this.buttonAddData.Click += new System.EventHandler(this.buttonAddData_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(232, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "1. Place the marker on a channel which wavelength is already known (e.g. a HG pea" +
				"k).";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(232, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(240, 32);
			this.label2.TabIndex = 0;
			this.label2.Text = "2. Enter the wavelength at the selected channel.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(232, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(240, 32);
			this.label3.TabIndex = 0;
			this.label3.Text = "3. Add the channel-wavelength data point to the list.";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(328, 106);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 16);
			this.label5.TabIndex = 3;
			this.label5.Text = "Wavelength [nm]";
			// 
			// buttonClear
			// 
			this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClear.Location = new System.Drawing.Point(16, 168);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(48, 24);
			this.buttonClear.TabIndex = 1;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonGetMarker
			// 
			this.buttonGetMarker.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonGetMarker.Location = new System.Drawing.Point(384, 40);
			this.buttonGetMarker.Name = "buttonGetMarker";
			this.buttonGetMarker.Size = new System.Drawing.Size(80, 24);
			this.buttonGetMarker.TabIndex = 1;
			this.buttonGetMarker.Text = "Get Marker";
			this.buttonGetMarker.Click += new System.EventHandler(this.buttonGetMarker_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDelete.Location = new System.Drawing.Point(64, 168);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(48, 24);
			this.buttonDelete.TabIndex = 1;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// wizardPageFitOptions
			// 
			this.wizardPageFitOptions.CaptionTitle = "Prepare Calibration Fit";
			this.wizardPageFitOptions.Controls.Add(this.label7);
			this.wizardPageFitOptions.Controls.Add(this.numericUpDownPolyOrder);
			this.wizardPageFitOptions.Controls.Add(this.label8);
			this.wizardPageFitOptions.FullPage = false;
			this.wizardPageFitOptions.Location = new System.Drawing.Point(0, 0);
			this.wizardPageFitOptions.Name = "wizardPageFitOptions";
			this.wizardPageFitOptions.Selected = false;
			this.wizardPageFitOptions.Size = new System.Drawing.Size(480, 213);
			this.wizardPageFitOptions.SubTitle = "Select the appropriate fitting options";
			this.wizardPageFitOptions.TabIndex = 4;
			this.wizardPageFitOptions.Title = "Prepare Calibration Fit";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 40);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(120, 16);
			this.label7.TabIndex = 6;
			this.label7.Text = "Poly. Order:";
			// 
			// numericUpDownPolyOrder
			// 
			this.numericUpDownPolyOrder.Location = new System.Drawing.Point(16, 56);
			this.numericUpDownPolyOrder.Maximum = new System.Decimal(new int[] {
																				   20,
																				   0,
																				   0,
																				   0});
			this.numericUpDownPolyOrder.Name = "numericUpDownPolyOrder";
			this.numericUpDownPolyOrder.Size = new System.Drawing.Size(96, 23);
			this.numericUpDownPolyOrder.TabIndex = 5;
			this.numericUpDownPolyOrder.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownPolyOrder.Value = new System.Decimal(new int[] {
																				 2,
																				 0,
																				 0,
																				 0});
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 8);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(456, 24);
			this.label8.TabIndex = 4;
			this.label8.Text = "Define some additional settings needed to determine the calibration function..";
			// 
			// wizardPageValidateResult
			// 
			this.wizardPageValidateResult.CaptionTitle = "Validate Calibration Result";
			this.wizardPageValidateResult.Controls.Add(this.label9);
			this.wizardPageValidateResult.FullPage = false;
			this.wizardPageValidateResult.Location = new System.Drawing.Point(0, 0);
			this.wizardPageValidateResult.Name = "wizardPageValidateResult";
			this.wizardPageValidateResult.Selected = false;
			this.wizardPageValidateResult.Size = new System.Drawing.Size(480, 213);
			this.wizardPageValidateResult.SubTitle = "Validate the calibration result using the current plot";
			this.wizardPageValidateResult.TabIndex = 5;
			this.wizardPageValidateResult.Title = "Validate Calibration Result";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(448, 88);
			this.label9.TabIndex = 0;
			this.label9.Text = "Please review the calibration result shown in the currently visible chart. If the" +
				" calibration is correct, press \'Next\'. Otherwise you may use the \'Back\'-button to" +
				" change the calibration settings.";
			// 
			// wizardPageStoreResult
			// 
			this.wizardPageStoreResult.CaptionTitle = "Calibration Polynomial Options";
			this.wizardPageStoreResult.Controls.Add(this.checkBoxCurrentSpec);
			this.wizardPageStoreResult.Controls.Add(this.label10);
			this.wizardPageStoreResult.Controls.Add(this.checkBoxAllSpectra);
			this.wizardPageStoreResult.Controls.Add(this.checkBoxDefCalib);
			this.wizardPageStoreResult.Controls.Add(this.checkBoxCurrentSpectrograph);
			this.wizardPageStoreResult.FullPage = false;
			this.wizardPageStoreResult.Location = new System.Drawing.Point(0, 0);
			this.wizardPageStoreResult.Name = "wizardPageStoreResult";
			this.wizardPageStoreResult.Selected = false;
			this.wizardPageStoreResult.Size = new System.Drawing.Size(480, 213);
			this.wizardPageStoreResult.SubTitle = "Select what to do with the calibration polynomial";
			this.wizardPageStoreResult.TabIndex = 6;
			this.wizardPageStoreResult.Title = "Options";
			// 
			// checkBoxCurrentSpec
			// 
			this.checkBoxCurrentSpec.Checked = true;
			this.checkBoxCurrentSpec.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCurrentSpec.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxCurrentSpec.Location = new System.Drawing.Point(24, 40);
			this.checkBoxCurrentSpec.Name = "checkBoxCurrentSpec";
			this.checkBoxCurrentSpec.Size = new System.Drawing.Size(208, 16);
			this.checkBoxCurrentSpec.TabIndex = 2;
			this.checkBoxCurrentSpec.Text = "Current Spectrum";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 8);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(448, 24);
			this.label10.TabIndex = 1;
			this.label10.Text = "Please define where the calibration polynomial should be used";
			// 
			// checkBoxAllSpectra
			// 
			this.checkBoxAllSpectra.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxAllSpectra.Location = new System.Drawing.Point(24, 64);
			this.checkBoxAllSpectra.Name = "checkBoxAllSpectra";
			this.checkBoxAllSpectra.Size = new System.Drawing.Size(208, 16);
			this.checkBoxAllSpectra.TabIndex = 2;
			this.checkBoxAllSpectra.Text = "All open spectra";
			// 
			// checkBoxDefCalib
			// 
			this.checkBoxDefCalib.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxDefCalib.Location = new System.Drawing.Point(24, 88);
			this.checkBoxDefCalib.Name = "checkBoxDefCalib";
			this.checkBoxDefCalib.Size = new System.Drawing.Size(208, 16);
			this.checkBoxDefCalib.TabIndex = 2;
			this.checkBoxDefCalib.Text = "Default calibration for new spectra";
			// 
			// checkBoxCurrentSpectrograph
			// 
			this.checkBoxCurrentSpectrograph.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxCurrentSpectrograph.Location = new System.Drawing.Point(24, 112);
			this.checkBoxCurrentSpectrograph.Name = "checkBoxCurrentSpectrograph";
			this.checkBoxCurrentSpectrograph.Size = new System.Drawing.Size(208, 16);
			this.checkBoxCurrentSpectrograph.TabIndex = 2;
			this.checkBoxCurrentSpectrograph.Text = "Current Spectrograph";
			// 
			// wizardPageFinished
			// 
			this.wizardPageFinished.CaptionTitle = "Finished";
			this.wizardPageFinished.Controls.Add(this.label6);
			this.wizardPageFinished.FullPage = false;
			this.wizardPageFinished.Location = new System.Drawing.Point(0, 0);
			this.wizardPageFinished.Name = "wizardPageFinished";
			this.wizardPageFinished.Size = new System.Drawing.Size(480, 213);
			this.wizardPageFinished.SubTitle = "Calibration Finished";
			this.wizardPageFinished.TabIndex = 7;
			this.wizardPageFinished.Title = "Finished";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(448, 72);
			this.label6.TabIndex = 0;
			this.label6.Text = "The calibration has been successfully finished.";
			// 
			// wizardPageWelcome
			// 
			this.wizardPageWelcome.CaptionTitle = "Welcome";
			this.wizardPageWelcome.Controls.Add(this.label11);
			this.wizardPageWelcome.FullPage = false;
			this.wizardPageWelcome.Location = new System.Drawing.Point(0, 0);
			this.wizardPageWelcome.Name = "wizardPageWelcome";
			this.wizardPageWelcome.Selected = false;
			this.wizardPageWelcome.Size = new System.Drawing.Size(480, 213);
			this.wizardPageWelcome.SubTitle = "Welcome to the calibration assistant";
			this.wizardPageWelcome.TabIndex = 8;
			this.wizardPageWelcome.Title = "Welcome";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(16, 8);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(448, 96);
			this.label11.TabIndex = 0;
			this.label11.Text = resources.GetString("label11.Text");
			// 
			// CalibrationAssistant
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 342);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "CalibrationAssistant";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Wavelength Calibration Assistant";
			this.wizardPageSelectWavelength.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).EndInit();
			this.wizardPageFitOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPolyOrder)).EndInit();
			this.wizardPageValidateResult.ResumeLayout(false);
			this.wizardPageStoreResult.ResumeLayout(false);
			this.wizardPageFinished.ResumeLayout(false);
			this.wizardPageWelcome.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Wizard Event handling
		private void wizardControl_WizardPageEnter(WizardPage wp, WizardControl wc)
		{
			if( wp == wizardPageFinished ) 
			{
				// On the last page only Finish is offered, so the stored result cannot be backed
				// out of.
				wc.ShowFinishButton = WizardControl.Status.Default;
				wc.ShowCancelButton = WizardControl.Status.No;
				wc.ShowBackButton   = WizardControl.Status.No;
				wc.ShowNextButton   = WizardControl.Status.No;
			}
			else if( wp == wizardPageValidateResult )
			{
				// The spectrum shown before the preview is saved so that leaving this page can
				// restore it.
				specCurrent = Specbar.CurrentSpectrum;
				ISpectrum specTmp = Specbar.GetSpectrum("Calibration Result");
				specTmp.MinChannel = 0;
				specTmp.MaxChannel = specTmp.NChannel- 1;
				// Events stay suspended while the result and error charts are rebuilt; they resume
				// only after the error chart is attached.
				specTmp.SuspendEvents();
				specTmp.RemoveAllMultiCharts();

				ISpectrum specError = new Spectrum();
				specError.ObjectKey = "Calibration Error";
				specError.ChartYAxisLabel = "Error [nm]";
				specTmp.ChartYAxisLabel = "Wavelength [nm]";

				specError.IsWavelengthValid = specTmp.IsWavelengthValid = false;

				Console.WriteLine("Calibration Polynomial");
				Console.WriteLine("----------------------");

				for( int i=0; i<= pfCalib.Order; i++ )
				{
					Console.WriteLine("Coeff. " + i.ToString() + ": " + pfCalib.GetCoefficient(i).ToString("g5") + " (+/- " + pfCalib.GetCoefficientError(i).ToString("g5") + ")");
				}

				Console.WriteLine("");

				// Set the spectrum size
				specError.NChannel = specTmp.NChannel = specCurrent != null ? specCurrent.NChannel : specTmp.NChannel;
				// The result spectrum is sized to the current spectrum so that every channel of
				// that spectrum gets a calibrated wavelength; without one it keeps its own size.
				specError.NumRows = specTmp.NumRows =  1;

				// Set Chart Style
				specError.ChartDrawStyle = ChartStyle.Line;

				// Get the data points
				Vector pix = dfData.GetXData();
				Vector ldata = dfData.GetYData();
				int pix_cnt = 0;

				// Perform the calculation
				bool mono = true;
				if( pfCalib != null )
				{
					// The direction is 0 until the first step, then 1 for rising or -1 for
					// falling. A flat step or any reversal clears mono. For example, 300.0, 300.5,
					// 300.4 fails at the third channel.
					int direction = 0;
					specTmp.Intensity[0] = pfCalib.GetValue(0);
					// A data point at channel 0 gets its error here, since the loop starts at 1.
					if( pix.Size > 0 && System.Math.Round(pix[0]) == 0 )
					{
						specError.Intensity[0] = ldata[0] - specTmp.Intensity[0];
						pix_cnt++;
					}
					for( int i=1; i<specTmp.NChannel; i++ )
					{
						specTmp.Intensity[i] = pfCalib.GetValue(i);

						double dl = pfCalib.GetValue(i) - specTmp.Intensity[i-1];
						if( dl > 0 )
						{
							if( direction == 0)
								direction = 1;
							else if( direction != 1)
								mono = false;
						}
						else if( dl < 0 )
						{
							if( direction == 0)
								direction = -1;
							else if( direction != -1)
								mono = false;
						}
						else
							mono = false;

						// Calculate the error at the data points
						if( pix.Size > pix_cnt && System.Math.Round(pix[pix_cnt]) == i )
						{
							// Error is the known wavelength minus the calibrated wavelength at the
							// channel nearest the data point. The cursor only advances on a match,
							// so the points must be ascending.
							specError.Intensity[i] = ldata[pix_cnt] - specTmp.Intensity[i];
							pix_cnt++;
						}
						else
							specError.Intensity[i] = 0;
					}
				}

				if( !mono )
				{
					// Disabling Next keeps a non-monotonic polynomial from reaching the store
					// page.
					wc.NextButton.Enabled = false;
					MessageBox.Show("The calibration is not strictly monotonic. Please try to adjust the fit parameters to avoid this problem.", "Failed Calibration Polynomial", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				specTmp.AddMultiChart(specError);
				specTmp.ResumeEvents();

				Specbar.CurrentSpectrum = specTmp;
			}
		}

		private void wizardControl_WizardPageLeave(WizardPage wp, WizardControl wc)
		{
			if( wp == wizardPageValidateResult )
			{
				if( specCurrent != null )
					Specbar.CurrentSpectrum = specCurrent;
			}
			else if( wp == wizardPageFitOptions )
			{
				// Fit only when moving forward past this page; going Back keeps the previous
				// pfCalib and dfData.
				if( wc.WizardPages.IndexOf(wp) < wc.SelectedIndex )
				{
					bool failed = true;

					// The order comes from the up-down control, which ranges from 0 to 20 and
					// defaults to 2.
					pfCalib = new PolynomialFunction( Convert.ToInt32(numericUpDownPolyOrder.Value) );
					Vector pix = new Vector(listViewChannel.Items.Count);
					Vector ldata = new Vector(listViewChannel.Items.Count);
					for( int i=0; i<listViewChannel.Items.Count; i++ )
					{
						// Column 0 holds the channel and column 1 the wavelength, both written as
						// text by buttonAddData_Click.
						double tmp_pix = Convert.ToDouble(listViewChannel.Items[i].SubItems[0].Text);
						double tmp_data = Convert.ToDouble(listViewChannel.Items[i].SubItems[1].Text);

						// Insertion sort by channel, so pix and ldata stay paired and ascending
						// (e.g. channels 512, 100, 300 are stored as 100, 300, 512). The error
						// loop on the validation page depends on this order because it walks the
						// points with a single cursor.
						int pos = 0;
						for( ; pos<i; pos++ )
						{
							if( pix[pos] > tmp_pix )
							{
								for( int i2=i; i2>pos; i2-- )
								{
									pix[i2] = pix[i2-1];
									ldata[i2] = ldata[i2-1];
								}

								pix[pos] = tmp_pix;
								ldata[pos] = tmp_data;
								break;
							}
						}

						if( pos == i )
						{
							pix[i] = tmp_pix;
							ldata[i] = tmp_data;
						}
					}
					dfData = new DiscreteFunction(pix, ldata);
					StandardMetricFunction mf = new StandardMetricFunction(dfData, pfCalib);
					StandardFit fit = new StandardFit(mf);
					fit.FitRange = pix;
					// The fit is capped at 500 iterations. If Minimize returns false, the fit
					// counts as failed.
					fit.MaxFitSteps = 500;
					try
					{
						fit.PrepareMinimize();

						if( fit.Minimize() )
						{
							fit.FinishMinimize();
							failed = false;
						}
					}
					catch(Exception ex)
					{
						ExceptionInfo exInfo = new ExceptionInfo(ex);
						ExceptionInfoForm exInfoForm = new ExceptionInfoForm(exInfo);
						exInfoForm.ShowDialog();
						failed = false;
						wc.SelectedIndex --;
					}

					if( failed )
					{
						MessageBox.Show("The calculation of the calibration polynomial failed. Please review your settings", "Failed Calibration Polynomial", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// Stepping SelectedIndex back returns the user to the fit options page
						// instead of advancing.
						wc.SelectedIndex --;
						return;
					}
				}
			}
			else if( wp == wizardPageSelectWavelength )
			{
				if( wc.WizardPages.IndexOf(wp) < wc.SelectedIndex )
				{
					// Fewer than 3 points stop forward navigation. The page is re-selected by
					// stepping the index back.
					if( listViewChannel.Items.Count < 3 )
					{
						MessageBox.Show("You need to define at least 3 different channel-wavelength data points. Please review your settings", "Failed Calibration Polynomial", MessageBoxButtons.OK, MessageBoxIcon.Error);
						wc.SelectedIndex --;
						return;
					}
				}
			}
			else if( wp == wizardPageStoreResult )
			{
				// Convert the linear calibration parameter vector to a monitored double array
				MonitoredArrayDouble calibParamArray = new MonitoredArrayDouble( pfCalib.LinearParameterVector.Parameter);

				// Each target is applied independently, so any combination of check boxes can be
				// chosen.
				if( checkBoxCurrentSpec.Checked && Specbar.CurrentSpectrum != null )
				{
					Specbar.CurrentSpectrum.CalibPolynomial = calibParamArray;
				}

				if( checkBoxAllSpectra.Checked )
				{
					foreach( DictionaryEntry entry in Specbar.Spectra )
					{
						ISpectrum spec = (ISpectrum)entry.Value;
						spec.CalibPolynomial = new MonitoredArrayDouble(calibParamArray);
					}
				}

				if( checkBoxCurrentSpectrograph.Checked )
				{
					// If no spectrograph can be created, the spectrograph option is silently
					// skipped.
					ISpectrograph spectrograph = Spectrograph.CreateSpectrograph();
					if( spectrograph != null )
					{
						spectrograph.CalibrationPolynomial = new MonitoredArrayDouble(calibParamArray);
					}
				}

				if( checkBoxDefCalib.Checked )
				{
					Spectrum.DefaultCalibPolynomial = new MonitoredArrayDouble(calibParamArray);
				}
			}

		}
		#endregion

		#region Event Handling
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			listViewChannel.Items.Clear();
		}

		private void buttonAddData_Click(object sender, System.EventArgs e)
		{
			double dWavelenth = 0.0;
			try
			{
				dWavelenth = Convert.ToDouble(comboBoxWavelength.Text);
				// A non-positive wavelength is raised as a FormatException so that it shares the
				// parse error message and returns without adding a row.
				if( dWavelenth <= 0.0 )
				{
					throw new FormatException("Value must be larger than 0.");
				}
			}
			catch( FormatException ex)
			{
				MessageBox.Show("Please enter a valid wavelength." + Environment.NewLine + "Error: " + ex.Message, "Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Add the values to the list
			ListViewItem item = new ListViewItem( new string[] { numericUpDownChannel.Value.ToString(), dWavelenth.ToString("f2") } );
			listViewChannel.Items.Add(item);

		}

		private void buttonGetMarker_Click(object sender, System.EventArgs e)
		{
			if( Specbar.CurrentSpectrum != null )
			{
				// The marker position of the current spectrum becomes the channel. Without a
				// current spectrum the field is left unchanged.
				numericUpDownChannel.Value = Convert.ToDecimal(Specbar.CurrentSpectrum.Marker);
			}
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection items = listViewChannel.SelectedItems;
			foreach( ListViewItem item in items )
			{
				listViewChannel.Items.Remove(item);
			}
		}

		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			this.buttonDelete_Click(sender,e);
		}

		private void listViewChannel_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			// The label is the channel, which the fit reads as a number; other text is refused.
			if( e.Label == null )
				return;
			try
			{
				Convert.ToDouble(e.Label);
			}
			catch( FormatException ex )
			{
				e.CancelEdit = true;
				MessageBox.Show("Please enter a valid channel." + Environment.NewLine + "Error: " + ex.Message, "Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
	}
}
