/*
 * A dialog shows a fit reference's key and file name read-only and lets the user edit its
 * coefficient, shift and squeeze parameters, one per tab, each in its own
 * FitReferenceParameterProperties control. The caller must assign LinkTargets before
 * ReferenceInfo, because the ReferenceInfo setter reads that array to build the link list offered
 * on every tab. Setting ReferenceInfo copies six values per parameter from the
 * DoasFitReferenceInfo into the tab controls. Pressing OK writes those six values per parameter
 * back into the same object; the OK click handler is the only place that writes to it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DoasUI.Docking
{
	/// <summary>
	/// This class handles a dialog to edit reference properties.
	/// </summary>
	public class FitReferenceProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxFileName;
		private System.Windows.Forms.TabControl tabControlCoeff;
		private System.Windows.Forms.TabPage tabPageFitCoeff;
		private System.Windows.Forms.TabPage tabPageShift;
		private System.Windows.Forms.TabPage tabPageSqueeze;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Three instances of one control, one per parameter tab. InitializeComponent starts them
		/// with zeros, HardLimit true, Mode Normal and an empty link list until the ReferenceInfo
		/// setter overwrites them. That setter never touches HardLimit, and OK never reads it.
		/// </summary>
		private DoasUI.Docking.FitReferenceParameterProperties fitReferenceParameterPropertiesCoeff;
		private DoasUI.Docking.FitReferenceParameterProperties fitReferenceParameterPropertiesShift;
		private DoasUI.Docking.FitReferenceParameterProperties fitReferenceParameterPropertiesSqueeze;

		/// <summary>
		/// Holds the object given to the ReferenceInfo setter and is null until then.
		/// buttonOK_Click writes into this object, so it must be set before the dialog is shown and
		/// OK is pressed.
		/// </summary>
		private DoasCore.Math.DoasFitReferenceInfo dfriInfo = null;
		/// <summary>
		/// Candidate link names, null until LinkTargets is assigned. The ReferenceInfo setter reads
		/// its Length, so this must be set first.
		/// </summary>
		private string[] arrayLinkTarget = null;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		public FitReferenceProperties()
		{
			//
			// Required for Windows Form Designer support
			//  
			InitializeComponent();
		}


		/// <summary>
		/// Free resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only on an explicit Dispose call, so the designer container is
			// released only then and not during finalization.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Visual Studio .NET generated coded.

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Visual Studio .NET generated code. Do not change.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.tabControlCoeff = new System.Windows.Forms.TabControl();
			this.tabPageFitCoeff = new System.Windows.Forms.TabPage();
			this.fitReferenceParameterPropertiesCoeff = new DoasUI.Docking.FitReferenceParameterProperties();
			this.tabPageShift = new System.Windows.Forms.TabPage();
			this.fitReferenceParameterPropertiesShift = new DoasUI.Docking.FitReferenceParameterProperties();
			this.tabPageSqueeze = new System.Windows.Forms.TabPage();
			this.fitReferenceParameterPropertiesSqueeze = new DoasUI.Docking.FitReferenceParameterProperties();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.tabControlCoeff.SuspendLayout();
			this.tabPageFitCoeff.SuspendLayout();
			this.tabPageShift.SuspendLayout();
			this.tabPageSqueeze.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Reference Name:";
			// 
			// textBoxName
			// 
			this.textBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxName.Location = new System.Drawing.Point(8, 24);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.ReadOnly = true;
			this.textBoxName.Size = new System.Drawing.Size(208, 20);
			this.textBoxName.TabIndex = 0;
			this.textBoxName.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Reference File Name:";
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxFileName.Location = new System.Drawing.Point(8, 64);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.ReadOnly = true;
			this.textBoxFileName.Size = new System.Drawing.Size(208, 20);
			this.textBoxFileName.TabIndex = 1;
			this.textBoxFileName.Text = "";
			// 
			// tabControlCoeff
			// 
			this.tabControlCoeff.Controls.Add(this.tabPageFitCoeff);
			this.tabControlCoeff.Controls.Add(this.tabPageShift);
			this.tabControlCoeff.Controls.Add(this.tabPageSqueeze);
			this.tabControlCoeff.Location = new System.Drawing.Point(8, 96);
			this.tabControlCoeff.Name = "tabControlCoeff";
			this.tabControlCoeff.SelectedIndex = 0;
			this.tabControlCoeff.Size = new System.Drawing.Size(208, 304);
			this.tabControlCoeff.TabIndex = 2;
			// 
			// tabPageFitCoeff
			// 
			this.tabPageFitCoeff.Controls.Add(this.fitReferenceParameterPropertiesCoeff);
			this.tabPageFitCoeff.Location = new System.Drawing.Point(4, 22);
			this.tabPageFitCoeff.Name = "tabPageFitCoeff";
			this.tabPageFitCoeff.Size = new System.Drawing.Size(200, 278);
			this.tabPageFitCoeff.TabIndex = 0;
			this.tabPageFitCoeff.Text = "Coefficient";
			// 
			// fitReferenceParameterPropertiesCoeff
			// 
			this.fitReferenceParameterPropertiesCoeff.DefaultValue = 0;
			this.fitReferenceParameterPropertiesCoeff.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fitReferenceParameterPropertiesCoeff.FixedValue = 0;
			this.fitReferenceParameterPropertiesCoeff.HardLimit = true;
			this.fitReferenceParameterPropertiesCoeff.HighValue = 0;
			this.fitReferenceParameterPropertiesCoeff.Link = null;
			this.fitReferenceParameterPropertiesCoeff.LinkTargets = new string[0];
			this.fitReferenceParameterPropertiesCoeff.Location = new System.Drawing.Point(0, 0);
			this.fitReferenceParameterPropertiesCoeff.LowValue = 0;
			this.fitReferenceParameterPropertiesCoeff.Mode = DoasCore.Math.DoasFitReferenceInfo.CoefficientMode.Normal;
			this.fitReferenceParameterPropertiesCoeff.Name = "fitReferenceParameterPropertiesCoeff";
			this.fitReferenceParameterPropertiesCoeff.Size = new System.Drawing.Size(200, 278);
			this.fitReferenceParameterPropertiesCoeff.TabIndex = 0;
			// 
			// tabPageShift
			// 
			this.tabPageShift.Controls.Add(this.fitReferenceParameterPropertiesShift);
			this.tabPageShift.Location = new System.Drawing.Point(4, 22);
			this.tabPageShift.Name = "tabPageShift";
			this.tabPageShift.Size = new System.Drawing.Size(200, 278);
			this.tabPageShift.TabIndex = 1;
			this.tabPageShift.Text = "Shift";
			// 
			// fitReferenceParameterPropertiesShift
			// 
			this.fitReferenceParameterPropertiesShift.DefaultValue = 0;
			this.fitReferenceParameterPropertiesShift.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fitReferenceParameterPropertiesShift.FixedValue = 0;
			this.fitReferenceParameterPropertiesShift.HardLimit = true;
			this.fitReferenceParameterPropertiesShift.HighValue = 0;
			this.fitReferenceParameterPropertiesShift.Link = null;
			this.fitReferenceParameterPropertiesShift.LinkTargets = new string[0];
			this.fitReferenceParameterPropertiesShift.Location = new System.Drawing.Point(0, 0);
			this.fitReferenceParameterPropertiesShift.LowValue = 0;
			this.fitReferenceParameterPropertiesShift.Mode = DoasCore.Math.DoasFitReferenceInfo.CoefficientMode.Normal;
			this.fitReferenceParameterPropertiesShift.Name = "fitReferenceParameterPropertiesShift";
			this.fitReferenceParameterPropertiesShift.Size = new System.Drawing.Size(200, 278);
			this.fitReferenceParameterPropertiesShift.TabIndex = 1;
			// 
			// tabPageSqueeze
			// 
			this.tabPageSqueeze.Controls.Add(this.fitReferenceParameterPropertiesSqueeze);
			this.tabPageSqueeze.Location = new System.Drawing.Point(4, 22);
			this.tabPageSqueeze.Name = "tabPageSqueeze";
			this.tabPageSqueeze.Size = new System.Drawing.Size(200, 278);
			this.tabPageSqueeze.TabIndex = 2;
			this.tabPageSqueeze.Text = "Squeeze";
			// 
			// fitReferenceParameterPropertiesSqueeze
			// 
			this.fitReferenceParameterPropertiesSqueeze.DefaultValue = 0;
			this.fitReferenceParameterPropertiesSqueeze.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fitReferenceParameterPropertiesSqueeze.FixedValue = 0;
			this.fitReferenceParameterPropertiesSqueeze.HardLimit = true;
			this.fitReferenceParameterPropertiesSqueeze.HighValue = 0;
			this.fitReferenceParameterPropertiesSqueeze.Link = null;
			this.fitReferenceParameterPropertiesSqueeze.LinkTargets = new string[0];
			this.fitReferenceParameterPropertiesSqueeze.Location = new System.Drawing.Point(0, 0);
			this.fitReferenceParameterPropertiesSqueeze.LowValue = 0;
			this.fitReferenceParameterPropertiesSqueeze.Mode = DoasCore.Math.DoasFitReferenceInfo.CoefficientMode.Normal;
			this.fitReferenceParameterPropertiesSqueeze.Name = "fitReferenceParameterPropertiesSqueeze";
			this.fitReferenceParameterPropertiesSqueeze.Size = new System.Drawing.Size(200, 278);
			this.fitReferenceParameterPropertiesSqueeze.TabIndex = 1;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(8, 408);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(88, 24);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "&Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(128, 408);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(88, 24);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// FitReferenceProperties
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(224, 438);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.tabControlCoeff);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxFileName);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FitReferenceProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit fit reference properties";
			this.tabControlCoeff.ResumeLayout(false);
			this.tabPageFitCoeff.ResumeLayout(false);
			this.tabPageShift.ResumeLayout(false);
			this.tabPageSqueeze.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Copies, for each of the three parameters in turn, the default, fixed value, low limit,
		/// high limit, link and mode from its tab control into dfriInfo. It mirrors the getter
		/// calls in the ReferenceInfo setter one for one, so a value added there needs a matching
		/// setter here. The button's DialogResult of OK closes the form after this handler runs.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			dfriInfo.SetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient,fitReferenceParameterPropertiesCoeff.DefaultValue);
			dfriInfo.SetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient, fitReferenceParameterPropertiesCoeff.FixedValue);
			dfriInfo.SetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient, fitReferenceParameterPropertiesCoeff.LowValue);
			dfriInfo.SetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient, fitReferenceParameterPropertiesCoeff.HighValue);
			dfriInfo.SetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient, fitReferenceParameterPropertiesCoeff.Link);
			dfriInfo.SetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient, fitReferenceParameterPropertiesCoeff.Mode);
			// Same six values for the shift tab.
			dfriInfo.SetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.DefaultValue);
			dfriInfo.SetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.FixedValue);
			dfriInfo.SetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.LowValue);
			dfriInfo.SetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.HighValue);
			dfriInfo.SetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.Link);
			dfriInfo.SetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift, fitReferenceParameterPropertiesShift.Mode);
			// Same six values for the squeeze tab.
			dfriInfo.SetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze,fitReferenceParameterPropertiesSqueeze.DefaultValue);
			dfriInfo.SetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze, fitReferenceParameterPropertiesSqueeze.FixedValue);
			dfriInfo.SetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze, fitReferenceParameterPropertiesSqueeze.LowValue);
			dfriInfo.SetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze, fitReferenceParameterPropertiesSqueeze.HighValue);
			dfriInfo.SetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze, fitReferenceParameterPropertiesSqueeze.Link);
			dfriInfo.SetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze, fitReferenceParameterPropertiesSqueeze.Mode);
		}

		/// <summary>
		/// Gets or sets the array of link targets.
		/// </summary>
		public string[] LinkTargets
		{
			// Returns the array as stored.
			get
			{
				return arrayLinkTarget;
			}
			set
			{
				arrayLinkTarget = value;
			}
		}

		/// <summary>
		/// Gets the reference being edited, or sets it and fills the dialog's fields and all three
		/// tabs from it.
		/// </summary>
		public DoasCore.Math.DoasFitReferenceInfo ReferenceInfo
		{
			get
			{
				// Returns the stored reference, which holds the OK-written values once the dialog
				// closes with OK.
				return dfriInfo;
			}
			set
			{
				// A null value is ignored, so the previous reference and the fields already shown
				// stay unchanged.
				if (value == null)
					return;

				dfriInfo = value;
				this.textBoxName.Text = dfriInfo.ObjectKey;
				this.textBoxFileName.Text = dfriInfo.FileName;
				ArrayList arrayTargets = new ArrayList();
				// Drops the reference's own key from the targets so none of its parameters can be
				// linked to itself. For example, targets {"A", "B", "C"} with ObjectKey "B" give
				// {"A", "C"}. The string comparison is by value, and every matching entry is
				// removed, duplicates included.
				for (int i = 0; i < arrayLinkTarget.Length; i++)
					if (arrayLinkTarget[i] != dfriInfo.ObjectKey)
						arrayTargets.Add(arrayLinkTarget[i]);
				// ArrayList.ToArray with typeof(string) builds a string array, so the cast
				// succeeds; an empty list gives an empty array.
				string[] arrayStringTargets = (string[])arrayTargets.ToArray(typeof(string));

				// The same filtered array instance is handed to all three tab controls.
				fitReferenceParameterPropertiesCoeff.LinkTargets = arrayStringTargets;
				// Each tab's values are read with the Coefficients member that matches the tab;
				// buttonOK_Click writes them back with the same member.
				fitReferenceParameterPropertiesCoeff.DefaultValue = dfriInfo.GetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);
				fitReferenceParameterPropertiesCoeff.FixedValue = dfriInfo.GetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);
				fitReferenceParameterPropertiesCoeff.LowValue = dfriInfo.GetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);
				fitReferenceParameterPropertiesCoeff.HighValue = dfriInfo.GetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);
				fitReferenceParameterPropertiesCoeff.Link = dfriInfo.GetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);
				fitReferenceParameterPropertiesCoeff.Mode = dfriInfo.GetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Coefficient);

				fitReferenceParameterPropertiesShift.LinkTargets = arrayStringTargets;
				fitReferenceParameterPropertiesShift.DefaultValue = dfriInfo.GetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);
				fitReferenceParameterPropertiesShift.FixedValue = dfriInfo.GetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);
				fitReferenceParameterPropertiesShift.LowValue = dfriInfo.GetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);
				fitReferenceParameterPropertiesShift.HighValue = dfriInfo.GetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);
				fitReferenceParameterPropertiesShift.Link = dfriInfo.GetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);
				fitReferenceParameterPropertiesShift.Mode = dfriInfo.GetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Shift);

				fitReferenceParameterPropertiesSqueeze.LinkTargets = arrayStringTargets;
				fitReferenceParameterPropertiesSqueeze.DefaultValue = dfriInfo.GetCoefficientDefault(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
				fitReferenceParameterPropertiesSqueeze.FixedValue = dfriInfo.GetCoefficientFixed(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
				fitReferenceParameterPropertiesSqueeze.LowValue = dfriInfo.GetCoefficientLowLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
				fitReferenceParameterPropertiesSqueeze.HighValue = dfriInfo.GetCoefficientHighLimit(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
				fitReferenceParameterPropertiesSqueeze.Link = dfriInfo.GetCoefficientLink(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
				fitReferenceParameterPropertiesSqueeze.Mode = dfriInfo.GetCoefficientMode(DoasCore.Math.DoasFitReferenceInfo.Coefficients.Squeeze);
			}
		}
	}
}
