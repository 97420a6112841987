using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DoasUI.Tools
{
	/// <summary>
	/// Summary description for OptionsControl.
	/// </summary>
	public class OptionsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton[]	radioButtons = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// OptionsControl
			// 
			this.Name = "OptionsControl";
			this.Size = new System.Drawing.Size(184, 16);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Accessors

		public string[] Options
		{
			get
			{
				if (radioButtons == null)
					return null;

				// Returns a fresh copy of the option texts; changing it does not alter the
				// buttons.
				string[]	aszOptions = new string[radioButtons.Length];
				for (int i = 0; i < radioButtons.Length; i++)
				{
					aszOptions[i] = radioButtons[i].Text;
				}

				return aszOptions;
			}

			set
			{
				if (value == null)
				{
					radioButtons = null;
					Controls.Clear();
					return;
				}
				// Earlier buttons are not removed from Controls here, only when null is assigned.
				radioButtons = new RadioButton[value.Length];
				for (int i = 0; i < value.Length; i++)
				{
					radioButtons[i] = new RadioButton();

					radioButtons[i].Text = value[i];
					// Each option takes a 16 pixel row, and the control grows to fit: three
					// options give a height of 48.
					radioButtons[i].Location = new Point(0, i*16);
					radioButtons[i].Size = new Size(Width, 16);
					radioButtons[i].FlatStyle = FlatStyle.System;
					Controls.Add(radioButtons[i]);
					Size = new Size(Width, (i+1)*16);
				}
			}
		}

		public int SelectedOption
		{
			get
			{
				if (radioButtons == null)
					return -1;

				for (int i = 0; i < radioButtons.Length; i++)
				{
					if (radioButtons[i].Checked)
						return i;
				}

				// Returns -1 when no options are set or none is checked.
				return -1;
			}

			set
			{
				if (radioButtons == null)
					return;

				// Out of range values are ignored and leave the current selection unchanged.
				if (value >= 0 && value < radioButtons.Length)
				{
					radioButtons[value].Checked = true;
				}
			}
		}

		#endregion
	}
}
