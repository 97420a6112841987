/*
 * Edits how one fit reference coefficient is treated: a default value plus one of four modes
 * chosen by radio buttons (free, fixed, limited hard or soft, linked to another target). Each
 * radio handler enables the inputs for its own mode, disables them when unchecked, and records the
 * mode in cmMode. The Mode setter drives the same handlers by checking buttons, so the mode and
 * enabled controls stay consistent whether changed by the user or by code. Numeric properties read
 * and write the text boxes directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DoasCore.Math;


namespace DoasUI.Docking
{
	/// <summary>
	/// Summary description for FitReferenceParameterProperties.
	/// </summary>
	[Serializable]
	public class FitReferenceParameterProperties : UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ComboBox comboBoxCoeffLink;
		private System.Windows.Forms.CheckBox checkBoxCoeffLimitHard;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxCoeffFix;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxCoeffLow;
		private System.Windows.Forms.TextBox textBoxCoeffHigh;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxDefault;
		private System.Windows.Forms.RadioButton radioButtonNormal;
		private System.Windows.Forms.RadioButton radioButtonFixed;
		private System.Windows.Forms.RadioButton radioButtonLimit;
		private System.Windows.Forms.RadioButton radioButtonLink;
		/// <summary>
		/// InitializeComponent checks the Normal button before wiring its handler, so this keeps
		/// the enum's default value until a button change or the Mode setter assigns it.
		/// </summary>
		private DoasFitReferenceInfo.CoefficientMode cmMode;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;



		public FitReferenceParameterProperties()
		{
			//
			// Required for Windows Form Designer support
			//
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.comboBoxCoeffLink = new System.Windows.Forms.ComboBox();
			this.checkBoxCoeffLimitHard = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxCoeffFix = new System.Windows.Forms.TextBox();
			this.radioButtonNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonFixed = new System.Windows.Forms.RadioButton();
			this.radioButtonLimit = new System.Windows.Forms.RadioButton();
			this.radioButtonLink = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxCoeffLow = new System.Windows.Forms.TextBox();
			this.textBoxCoeffHigh = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxDefault = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.comboBoxCoeffLink);
			this.panel1.Controls.Add(this.checkBoxCoeffLimitHard);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.textBoxCoeffFix);
			this.panel1.Controls.Add(this.radioButtonNormal);
			this.panel1.Controls.Add(this.radioButtonFixed);
			this.panel1.Controls.Add(this.radioButtonLimit);
			this.panel1.Controls.Add(this.radioButtonLink);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.textBoxCoeffLow);
			this.panel1.Controls.Add(this.textBoxCoeffHigh);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.textBoxDefault);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 280);
			this.panel1.TabIndex = 1;
			// 
			// comboBoxCoeffLink
			// 
			this.comboBoxCoeffLink.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCoeffLink.Enabled = false;
			this.comboBoxCoeffLink.Location = new System.Drawing.Point(56, 248);
			this.comboBoxCoeffLink.Name = "comboBoxCoeffLink";
			this.comboBoxCoeffLink.Size = new System.Drawing.Size(136, 21);
			this.comboBoxCoeffLink.TabIndex = 11;
			// 
			// checkBoxCoeffLimitHard
			// 
			this.checkBoxCoeffLimitHard.Checked = true;
			this.checkBoxCoeffLimitHard.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCoeffLimitHard.Enabled = false;
			this.checkBoxCoeffLimitHard.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxCoeffLimitHard.Location = new System.Drawing.Point(24, 200);
			this.checkBoxCoeffLimitHard.Name = "checkBoxCoeffLimitHard";
			this.checkBoxCoeffLimitHard.Size = new System.Drawing.Size(160, 16);
			this.checkBoxCoeffLimitHard.TabIndex = 10;
			this.checkBoxCoeffLimitHard.Text = "Use hard limit";
			this.checkBoxCoeffLimitHard.CheckedChanged += new System.EventHandler(this.checkBoxCoeffLimitHard_CheckedChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "Value:";
			// 
			// textBoxCoeffFix
			// 
			this.textBoxCoeffFix.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxCoeffFix.Enabled = false;
			this.textBoxCoeffFix.Location = new System.Drawing.Point(56, 88);
			this.textBoxCoeffFix.Name = "textBoxCoeffFix";
			this.textBoxCoeffFix.Size = new System.Drawing.Size(136, 20);
			this.textBoxCoeffFix.TabIndex = 8;
			this.textBoxCoeffFix.Text = "";
			this.textBoxCoeffFix.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// radioButtonNormal
			// 
			this.radioButtonNormal.Checked = true;
			this.radioButtonNormal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonNormal.Location = new System.Drawing.Point(8, 40);
			this.radioButtonNormal.Name = "radioButtonNormal";
			this.radioButtonNormal.Size = new System.Drawing.Size(184, 16);
			this.radioButtonNormal.TabIndex = 4;
			this.radioButtonNormal.TabStop = true;
			this.radioButtonNormal.Text = "Free Parameter";
			this.radioButtonNormal.CheckedChanged += new System.EventHandler(this.radioButtonNormal_CheckedChanged);
			// 
			// radioButtonFixed
			// 
			this.radioButtonFixed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonFixed.Location = new System.Drawing.Point(8, 64);
			this.radioButtonFixed.Name = "radioButtonFixed";
			this.radioButtonFixed.Size = new System.Drawing.Size(184, 16);
			this.radioButtonFixed.TabIndex = 5;
			this.radioButtonFixed.TabStop = true;
			this.radioButtonFixed.Text = "Fix Parameter";
			this.radioButtonFixed.CheckedChanged += new System.EventHandler(this.radioButtonFixed_CheckedChanged);
			// 
			// radioButtonLimit
			// 
			this.radioButtonLimit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonLimit.Location = new System.Drawing.Point(8, 120);
			this.radioButtonLimit.Name = "radioButtonLimit";
			this.radioButtonLimit.Size = new System.Drawing.Size(184, 16);
			this.radioButtonLimit.TabIndex = 6;
			this.radioButtonLimit.TabStop = true;
			this.radioButtonLimit.Text = "Limit Parameter";
			this.radioButtonLimit.CheckedChanged += new System.EventHandler(this.radioButtonLimit_CheckedChanged);
			// 
			// radioButtonLink
			// 
			this.radioButtonLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonLink.Location = new System.Drawing.Point(8, 224);
			this.radioButtonLink.Name = "radioButtonLink";
			this.radioButtonLink.Size = new System.Drawing.Size(184, 16);
			this.radioButtonLink.TabIndex = 7;
			this.radioButtonLink.TabStop = true;
			this.radioButtonLink.Text = "LinkParameter";
			this.radioButtonLink.CheckedChanged += new System.EventHandler(this.radioButtonLink_CheckedChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 144);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 16);
			this.label4.TabIndex = 9;
			this.label4.Text = "Low:";
			// 
			// textBoxCoeffLow
			// 
			this.textBoxCoeffLow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxCoeffLow.Enabled = false;
			this.textBoxCoeffLow.Location = new System.Drawing.Point(56, 144);
			this.textBoxCoeffLow.Name = "textBoxCoeffLow";
			this.textBoxCoeffLow.Size = new System.Drawing.Size(136, 20);
			this.textBoxCoeffLow.TabIndex = 8;
			this.textBoxCoeffLow.Text = "";
			this.textBoxCoeffLow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// textBoxCoeffHigh
			// 
			this.textBoxCoeffHigh.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxCoeffHigh.Enabled = false;
			this.textBoxCoeffHigh.Location = new System.Drawing.Point(56, 168);
			this.textBoxCoeffHigh.Name = "textBoxCoeffHigh";
			this.textBoxCoeffHigh.Size = new System.Drawing.Size(136, 20);
			this.textBoxCoeffHigh.TabIndex = 8;
			this.textBoxCoeffHigh.Text = "";
			this.textBoxCoeffHigh.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 16);
			this.label5.TabIndex = 9;
			this.label5.Text = "High:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 248);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(40, 16);
			this.label6.TabIndex = 9;
			this.label6.Text = "To:";
			// 
			// textBoxDefault
			// 
			this.textBoxDefault.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxDefault.Location = new System.Drawing.Point(56, 8);
			this.textBoxDefault.Name = "textBoxDefault";
			this.textBoxDefault.Size = new System.Drawing.Size(136, 20);
			this.textBoxDefault.TabIndex = 8;
			this.textBoxDefault.Text = "";
			this.textBoxDefault.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 10);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(40, 16);
			this.label7.TabIndex = 9;
			this.label7.Text = "Default:";
			// 
			// FitReferenceParameterProperties
			// 
			this.Controls.Add(this.panel1);
			this.Name = "FitReferenceParameterProperties";
			this.Size = new System.Drawing.Size(200, 280);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion



		/// <summary>
		/// Nothing to disable here: when another button becomes checked, the previously checked one
		/// fires with Checked false and disables its own inputs.
		/// </summary>
		private void radioButtonNormal_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonNormal.Checked)
			{
				cmMode = DoasFitReferenceInfo.CoefficientMode.Normal;
			}
		}

		private void radioButtonFixed_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonFixed.Checked)
			{
				textBoxCoeffFix.Enabled = true;
				cmMode = DoasFitReferenceInfo.CoefficientMode.Fixed;
			}
			else
				textBoxCoeffFix.Enabled = false;
		}

		private void radioButtonLimit_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonLimit.Checked)
			{
				textBoxCoeffLow.Enabled = true;
				textBoxCoeffHigh.Enabled = true;
				checkBoxCoeffLimitHard.Enabled = true;
				// The hard-limit box picks between LimitHard and LimitSoft; both share the Low and
				// High boxes.
				if (checkBoxCoeffLimitHard.Checked)
					cmMode = DoasFitReferenceInfo.CoefficientMode.LimitHard;
				else
					cmMode = DoasFitReferenceInfo.CoefficientMode.LimitSoft;
			}
			else
			{
				textBoxCoeffLow.Enabled = false;
				textBoxCoeffHigh.Enabled = false;
				checkBoxCoeffLimitHard.Enabled = false;
			}
		}

		private void radioButtonLink_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonLink.Checked)
			{
				comboBoxCoeffLink.Enabled = true;
				cmMode = DoasFitReferenceInfo.CoefficientMode.Linked;
				// Preselects the first target so Link returns a name rather than null once any
				// targets exist.
				if (comboBoxCoeffLink.SelectedItem == null && comboBoxCoeffLink.Items.Count > 0)
					comboBoxCoeffLink.SelectedIndex = 0;
			}
			else
				comboBoxCoeffLink.Enabled = false;
		}

		private void checkBoxCoeffLimitHard_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggling the box while another mode is active only stores its state for a later
			// switch to Limit.
			if (radioButtonLimit.Checked)
			{
				if (checkBoxCoeffLimitHard.Checked)
					cmMode = DoasFitReferenceInfo.CoefficientMode.LimitHard;
				else
					cmMode = DoasFitReferenceInfo.CoefficientMode.LimitSoft;
			}
		}

		public double DefaultValue
		{
			get
			{
				// Empty or unparsable text, such as "" or "abc", yields 0.0 rather than an
				// exception; parsing and the setter's ToString both use the current culture.
				try
				{
					return double.Parse(textBoxDefault.Text);
				}
				catch
				{
					return 0.0;
				}
			}
			set
			{
				textBoxDefault.Text = value.ToString();
			}
		}

		public double FixedValue
		{
			get
			{
				try
				{
					return double.Parse(textBoxCoeffFix.Text);
				}
				catch
				{
					return 0.0;
				}
			}
			set
			{
				textBoxCoeffFix.Text = value.ToString();
			}
		}

		public double LowValue
		{
			get
			{
				try
				{
					return double.Parse(textBoxCoeffLow.Text);
				}
				catch
				{
					return 0.0;
				}
			}
			set
			{
				textBoxCoeffLow.Text = value.ToString();
			}
		}

		public double HighValue
		{
			get
			{
				try
				{
					return double.Parse(textBoxCoeffHigh.Text);
				}
				catch
				{
					return 0.0;
				}
			}
			set
			{
				textBoxCoeffHigh.Text = value.ToString();
			}
		}

		public bool HardLimit
		{
			get
			{
				return checkBoxCoeffLimitHard.Checked;
			}
			set
			{
				checkBoxCoeffLimitHard.Checked = value;
			}
		}

		public string Link
		{
			get
			{
				// Null when nothing is selected, which includes an empty target list.
				if (comboBoxCoeffLink.SelectedItem == null)
					return null;
				return comboBoxCoeffLink.SelectedItem.ToString();
			}
			set 
			{
				comboBoxCoeffLink.SelectedItem = value;
			}
		}

		public string[] LinkTargets
		{
			get
			{
				int index = 0;
				string[] results = new string[comboBoxCoeffLink.Items.Count];
				// Copies the combo items in display order into a new array.
				foreach(string item in comboBoxCoeffLink.Items)
					results[index++] = item;
				return results;
			}
			set
			{
				// Clearing also drops the current selection; null or empty input leaves the list
				// empty.
				comboBoxCoeffLink.Items.Clear();
				if (value != null && value.Length > 0)
					comboBoxCoeffLink.Items.AddRange(value);
			}
		}



		public DoasFitReferenceInfo.CoefficientMode Mode
		{
			get
			{
				return cmMode;
			}
			set
			{
				cmMode = value;

				// Checking a button raises its handler, which also sets cmMode and enables inputs.
				// For LimitHard with the box unchecked: cmMode is LimitHard, checking Limit resets
				// it to LimitSoft, then checking the box restores LimitHard. If the button was
				// already checked, no event fires and the assignment above stands.
				switch (cmMode)
				{
					case DoasFitReferenceInfo.CoefficientMode.Normal: radioButtonNormal.Checked = true; break;
					case DoasFitReferenceInfo.CoefficientMode.Fixed: radioButtonFixed.Checked = true; break;
					case DoasFitReferenceInfo.CoefficientMode.LimitHard: radioButtonLimit.Checked = true; checkBoxCoeffLimitHard.Checked = true; break;
					case DoasFitReferenceInfo.CoefficientMode.LimitSoft: radioButtonLimit.Checked = true; checkBoxCoeffLimitHard.Checked = false; break;
					case DoasFitReferenceInfo.CoefficientMode.Linked: radioButtonLink.Checked = true; break;
				}
			}
		}
	}
}
