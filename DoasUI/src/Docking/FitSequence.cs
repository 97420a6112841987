/*
 * Runs one fit scenario over a batch of spectra and reports each result. The user picks a scenario
 * file and an optional result file. On the first tab they build a checked list of file paths or
 * keys of Specbar.Spectra; on the second tab they configure the shared auto file name object
 * instead. Start opens the scenario once and hands each spectrum to FitSpectrum, which fits it,
 * appends the result to the file when one is named, and writes the chosen reference values to the
 * console. Any exception ends the batch and is shown in a single error dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DoasCore.Spectra;
using DoasCore.IO;
using DoasCore.Math;
using Wavelength = System.Double;
using OpticalDepth = System.Double;

namespace DoasUI.Docking
{
	public class FitSequence : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabControl tabControlMode;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.ListView listViewFiles;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonAddFile;
		private System.Windows.Forms.Button buttonAddSpec;
		private System.Windows.Forms.CheckBox checkBoxEnableAutoFileName;
		private System.Windows.Forms.Button buttonConfigAutoFileName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxFitScenario;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxFitResult;
		private System.Windows.Forms.Button buttonBrowseFitScenario;
		private System.Windows.Forms.Button buttonBrowseFitResult;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.OpenFileDialog openFileDialogFitScenario;
		private System.Windows.Forms.OpenFileDialog openFileDialogAddFile;
		private System.Windows.Forms.CheckBox checkBoxShowCoeff;
		private System.Windows.Forms.CheckBox checkBoxShowShift;
		private System.Windows.Forms.CheckBox checkBoxShowSqueeze;
		private System.Windows.Forms.SaveFileDialog saveFileDialogFitResult;

		/// <summary>
		/// Shared by two handlers: the Configure dialog edits this object in place, and Start reads
		/// spectra from it until Open returns null.
		/// </summary>
		private AutoFileName afnOpen = new AutoFileName();

		private System.ComponentModel.Container components = null;


		public FitSequence()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControlMode = new System.Windows.Forms.TabControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.listViewFiles = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonAddFile = new System.Windows.Forms.Button();
			this.buttonAddSpec = new System.Windows.Forms.Button();
			this.checkBoxEnableAutoFileName = new System.Windows.Forms.CheckBox();
			this.buttonConfigAutoFileName = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxFitScenario = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxFitResult = new System.Windows.Forms.TextBox();
			this.buttonBrowseFitScenario = new System.Windows.Forms.Button();
			this.buttonBrowseFitResult = new System.Windows.Forms.Button();
			this.buttonStart = new System.Windows.Forms.Button();
			this.openFileDialogFitScenario = new System.Windows.Forms.OpenFileDialog();
			this.openFileDialogAddFile = new System.Windows.Forms.OpenFileDialog();
			this.checkBoxShowCoeff = new System.Windows.Forms.CheckBox();
			this.checkBoxShowShift = new System.Windows.Forms.CheckBox();
			this.checkBoxShowSqueeze = new System.Windows.Forms.CheckBox();
			this.saveFileDialogFitResult = new System.Windows.Forms.SaveFileDialog();
			this.tabControlMode.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlMode
			// 
			this.tabControlMode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControlMode.Controls.Add(this.tabPage2);
			this.tabControlMode.Controls.Add(this.tabPage3);
			this.tabControlMode.Location = new System.Drawing.Point(0, 0);
			this.tabControlMode.Name = "tabControlMode";
			this.tabControlMode.SelectedIndex = 0;
			this.tabControlMode.ShowToolTips = true;
			this.tabControlMode.Size = new System.Drawing.Size(384, 144);
			this.tabControlMode.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.buttonClear);
			this.tabPage2.Controls.Add(this.listViewFiles);
			this.tabPage2.Controls.Add(this.buttonAddFile);
			this.tabPage2.Controls.Add(this.buttonAddSpec);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(376, 118);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Spectra List";
			this.tabPage2.ToolTipText = "Select this to evaluate a set of defined spectra";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.buttonConfigAutoFileName);
			this.tabPage3.Controls.Add(this.checkBoxEnableAutoFileName);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(376, 118);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Auto File Name";
			this.tabPage3.ToolTipText = "Evaluate a set of spectra using the Auto File Name scheme";
			// 
			// listViewFiles
			// 
			this.listViewFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewFiles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listViewFiles.CheckBoxes = true;
			this.listViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnHeader1});
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.GridLines = true;
			this.listViewFiles.Location = new System.Drawing.Point(0, 0);
			this.listViewFiles.Name = "listViewFiles";
			this.listViewFiles.Size = new System.Drawing.Size(328, 120);
			this.listViewFiles.TabIndex = 0;
			this.listViewFiles.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Spectrum / File";
			this.columnHeader1.Width = 300;
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClear.Location = new System.Drawing.Point(328, 8);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(48, 24);
			this.buttonClear.TabIndex = 1;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonAddFile
			// 
			this.buttonAddFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonAddFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAddFile.Location = new System.Drawing.Point(328, 32);
			this.buttonAddFile.Name = "buttonAddFile";
			this.buttonAddFile.Size = new System.Drawing.Size(48, 24);
			this.buttonAddFile.TabIndex = 1;
			this.buttonAddFile.Text = "Add File";
			this.buttonAddFile.Click += new System.EventHandler(this.buttonAddFile_Click);
			// 
			// buttonAddSpec
			// 
			this.buttonAddSpec.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonAddSpec.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAddSpec.Location = new System.Drawing.Point(328, 56);
			this.buttonAddSpec.Name = "buttonAddSpec";
			this.buttonAddSpec.Size = new System.Drawing.Size(48, 24);
			this.buttonAddSpec.TabIndex = 1;
			this.buttonAddSpec.Text = "Add";
			this.buttonAddSpec.Click += new System.EventHandler(this.buttonAddSpec_Click);
			// 
			// checkBoxEnableAutoFileName
			// 
			this.checkBoxEnableAutoFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxEnableAutoFileName.Location = new System.Drawing.Point(8, 8);
			this.checkBoxEnableAutoFileName.Name = "checkBoxEnableAutoFileName";
			this.checkBoxEnableAutoFileName.Size = new System.Drawing.Size(360, 16);
			this.checkBoxEnableAutoFileName.TabIndex = 0;
			this.checkBoxEnableAutoFileName.Text = "Enable Auto File Name mode";
			// 
			// buttonConfigAutoFileName
			// 
			this.buttonConfigAutoFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonConfigAutoFileName.Location = new System.Drawing.Point(24, 24);
			this.buttonConfigAutoFileName.Name = "buttonConfigAutoFileName";
			this.buttonConfigAutoFileName.Size = new System.Drawing.Size(80, 24);
			this.buttonConfigAutoFileName.TabIndex = 1;
			this.buttonConfigAutoFileName.Text = "Configure";
			this.buttonConfigAutoFileName.Click += new System.EventHandler(this.buttonConfigAutoFileName_Click);
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label1.Location = new System.Drawing.Point(400, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(216, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Fit Scenario:";
			// 
			// textBoxFitScenario
			// 
			this.textBoxFitScenario.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.textBoxFitScenario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxFitScenario.Location = new System.Drawing.Point(400, 24);
			this.textBoxFitScenario.Name = "textBoxFitScenario";
			this.textBoxFitScenario.Size = new System.Drawing.Size(216, 20);
			this.textBoxFitScenario.TabIndex = 2;
			this.textBoxFitScenario.Text = "";
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label2.Location = new System.Drawing.Point(400, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(216, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Result File:";
			// 
			// textBoxFitResult
			// 
			this.textBoxFitResult.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.textBoxFitResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxFitResult.Location = new System.Drawing.Point(400, 64);
			this.textBoxFitResult.Name = "textBoxFitResult";
			this.textBoxFitResult.Size = new System.Drawing.Size(216, 20);
			this.textBoxFitResult.TabIndex = 2;
			this.textBoxFitResult.Text = "";
			// 
			// buttonBrowseFitScenario
			// 
			this.buttonBrowseFitScenario.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonBrowseFitScenario.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowseFitScenario.Location = new System.Drawing.Point(616, 22);
			this.buttonBrowseFitScenario.Name = "buttonBrowseFitScenario";
			this.buttonBrowseFitScenario.Size = new System.Drawing.Size(80, 24);
			this.buttonBrowseFitScenario.TabIndex = 1;
			this.buttonBrowseFitScenario.Text = "Browse";
			this.buttonBrowseFitScenario.Click += new System.EventHandler(this.buttonBrowseFitScenario_Click);
			// 
			// buttonBrowseFitResult
			// 
			this.buttonBrowseFitResult.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonBrowseFitResult.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowseFitResult.Location = new System.Drawing.Point(616, 62);
			this.buttonBrowseFitResult.Name = "buttonBrowseFitResult";
			this.buttonBrowseFitResult.Size = new System.Drawing.Size(80, 24);
			this.buttonBrowseFitResult.TabIndex = 1;
			this.buttonBrowseFitResult.Text = "Browse";
			this.buttonBrowseFitResult.Click += new System.EventHandler(this.buttonBrowseFitResult_Click);
			// 
			// buttonStart
			// 
			this.buttonStart.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonStart.Location = new System.Drawing.Point(712, 24);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(80, 64);
			this.buttonStart.TabIndex = 1;
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// openFileDialogFitScenario
			// 
			this.openFileDialogFitScenario.DefaultExt = "fs";
			this.openFileDialogFitScenario.Filter = "Fit Scenario (*.fs)|*.fs|All files (*.*)|*.*";
			this.openFileDialogFitScenario.RestoreDirectory = true;
			this.openFileDialogFitScenario.Title = "Open Fit Scenario";
			// 
			// openFileDialogAddFile
			// 
			this.openFileDialogAddFile.RestoreDirectory = true;
			this.openFileDialogAddFile.Title = "Select the files to be added";
			// 
			// checkBoxShowCoeff
			// 
			this.checkBoxShowCoeff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxShowCoeff.Location = new System.Drawing.Point(400, 96);
			this.checkBoxShowCoeff.Name = "checkBoxShowCoeff";
			this.checkBoxShowCoeff.Size = new System.Drawing.Size(168, 16);
			this.checkBoxShowCoeff.TabIndex = 0;
			this.checkBoxShowCoeff.Text = "Show fit coefficients";
			// 
			// checkBoxShowShift
			// 
			this.checkBoxShowShift.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxShowShift.Location = new System.Drawing.Point(400, 112);
			this.checkBoxShowShift.Name = "checkBoxShowShift";
			this.checkBoxShowShift.Size = new System.Drawing.Size(168, 16);
			this.checkBoxShowShift.TabIndex = 0;
			this.checkBoxShowShift.Text = "Show shift";
			// 
			// checkBoxShowSqueeze
			// 
			this.checkBoxShowSqueeze.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxShowSqueeze.Location = new System.Drawing.Point(400, 128);
			this.checkBoxShowSqueeze.Name = "checkBoxShowSqueeze";
			this.checkBoxShowSqueeze.Size = new System.Drawing.Size(168, 16);
			this.checkBoxShowSqueeze.TabIndex = 0;
			this.checkBoxShowSqueeze.Text = "Show squeeze";
			// 
			// saveFileDialogFitResult
			// 
			this.saveFileDialogFitResult.DefaultExt = "txt";
			this.saveFileDialogFitResult.Filter = "Result File (*.txt)|*.txt|All files (*.*)|*.*";
			this.saveFileDialogFitResult.RestoreDirectory = true;
			this.saveFileDialogFitResult.Title = "Select a result file";
			// 
			// FitSequence
			// 
			this.Controls.Add(this.textBoxFitScenario);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tabControlMode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxFitResult);
			this.Controls.Add(this.buttonBrowseFitScenario);
			this.Controls.Add(this.buttonBrowseFitResult);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.checkBoxShowCoeff);
			this.Controls.Add(this.checkBoxShowShift);
			this.Controls.Add(this.checkBoxShowSqueeze);
			this.Name = "FitSequence";
			this.Size = new System.Drawing.Size(824, 150);
			this.tabControlMode.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region GUI
		/// <summary>
		/// Fits the checked entries of the spectra list (files or keys of the open spectra), or
		/// the auto file name series where that tab is enabled, with the scenario, and appends
		/// each result to the result file.
		/// </summary>
		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			// One try covers the whole batch, so the first failure skips all remaining spectra.
			// This includes a failed fit. Results already appended stay in the result file.
			try
			{
				if ( textBoxFitScenario.Text.Length == 0 )
					throw new Exception("No fit scenario selected!");
				DoasFit dfFit = DoasFit.Open(textBoxFitScenario.Text);

				// Auto mode is used only when its tab is selected and its box is checked.
				// Otherwise the checked list entries are fitted in order, and an empty list fits
				// nothing. An entry whose text is a key of Specbar.Spectra is taken from memory;
				// any other text is opened as a spectrum file.
				if ( tabControlMode.SelectedTab == tabPage3 && checkBoxEnableAutoFileName.Checked )
				{
					ISpectrum specData;
					// Each spectrum returned is fitted before the next is opened; a null return
					// ends the loop.
					while ( (specData = afnOpen.Open()) != null )
						FitSpectrum(dfFit, specData);
				}
				else
					foreach ( ListViewItem lvi in listViewFiles.Items )
						if ( lvi.Checked )
							FitSpectrum(dfFit, DoasCore.Spectra.Specbar.Spectra.Contains(lvi.Text) ?
								(ISpectrum)DoasCore.Spectra.Specbar.Spectra[lvi.Text] : new SpectrumFile().Open(lvi.Text));
			}
			catch ( Exception ex )
			{
				DoasCore.Utils.ExceptionHandling.ExceptionInfoForm infoform = new DoasCore.Utils.ExceptionHandling.ExceptionInfoForm(new DoasCore.Utils.ExceptionHandling.ExceptionInfo(ex));
				infoform.ShowDialog();
			}
		}

		private void FitSpectrum(DoasFit dfFit, ISpectrum specData)
		{
			// A failed fit throws with the scenario's error text, which Start's handler shows and
			// which stops the batch.
			if ( !dfFit.DoFit(specData) )
				throw new Exception("Fitting " + specData.Name + " failed: " + dfFit.ErrorText);
			// An empty result path only skips writing; the fit still runs and the console lines
			// below still appear.
			if ( textBoxFitResult.Text.Length > 0 )
				dfFit.AppendResultToFile(textBoxFitResult.Text);
			// Each reference yields one console line per checked option. For example, three
			// checked options and two references give six lines per spectrum.
			foreach ( DoasFitReferenceInfo dfri in dfFit.ReferencesInfo )
			{
				if ( checkBoxShowCoeff.Checked )
					System.Console.WriteLine(specData.Name + " " + dfri.ObjectKey + " coefficient: " + dfri.FitCoefficient + " +/- " + dfri.FitCoefficientError);
				if ( checkBoxShowShift.Checked )
					System.Console.WriteLine(specData.Name + " " + dfri.ObjectKey + " shift: " + dfri.Shift + " +/- " + dfri.ShiftError);
				if ( checkBoxShowSqueeze.Checked )
					System.Console.WriteLine(specData.Name + " " + dfri.ObjectKey + " squeeze: " + dfri.Squeeze + " +/- " + dfri.SqueezeError);
			}
		}

		private void buttonBrowseFitScenario_Click(object sender, System.EventArgs e)
		{
			if ( openFileDialogFitScenario.ShowDialog() == DialogResult.OK )
			{
				textBoxFitScenario.Text = openFileDialogFitScenario.FileName;
			}
		}

		private void buttonBrowseFitResult_Click(object sender, System.EventArgs e)
		{
			// Only the path is stored here; AppendResultToFile writes to it later, once per fitted
			// spectrum.
			if ( saveFileDialogFitResult.ShowDialog() == DialogResult.OK ) {
				textBoxFitResult.Text = saveFileDialogFitResult.FileName;
			}
		}

		private void buttonConfigAutoFileName_Click(object sender, System.EventArgs e)
		{
			Tools.ConfigureAutoFileName caff = new Tools.ConfigureAutoFileName();
			// The field itself is passed, so edits made in the dialog are what Start reads later.
			caff.AutoFileNameObject = this.afnOpen;
			caff.ShowDialog();
		}

		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			listViewFiles.Items.Clear();
		}

		private void buttonAddFile_Click(object sender, System.EventArgs e)
		{
			// The filter is rebuilt on each click, with All files listed first.
			openFileDialogAddFile.Filter ="All files (*.*)|*.*|" + SpectrumFile.Filter;
			if ( openFileDialogAddFile.ShowDialog() == DialogResult.OK )
			{
				// Every selected file becomes a checked entry; the same path can be added more
				// than once.
				foreach ( string s in openFileDialogAddFile.FileNames )
				{
					ListViewItem lvi = new ListViewItem(s);
					lvi.Checked = true;
					listViewFiles.Items.Add(lvi);
				}
			}
		}

		private void buttonAddSpec_Click(object sender, System.EventArgs e)
		{
			Tools.ListBox lb = new Tools.ListBox();
			// The keys are copied into an array sized to the collection's Count, for the choice
			// dialog.
			string[] sKeys = new string[DoasCore.Spectra.Specbar.Spectra.Count];
			int i=0;
			foreach ( DictionaryEntry de in DoasCore.Spectra.Specbar.Spectra )
				sKeys[i++] = (string)de.Key;

			lb.Items = sKeys;

			if ( lb.ShowDialog() == DialogResult.OK )
				foreach ( string sKey in lb.CheckedItems )
				{
					// Chosen keys are stored as plain text and looked up again at Start. A key no
					// longer in Specbar.Spectra is then opened as a file path.
					ListViewItem lvi = new ListViewItem(sKey);
					lvi.Checked = true;

					listViewFiles.Items.Add(lvi);
				}

		}
		#endregion
	}
}
