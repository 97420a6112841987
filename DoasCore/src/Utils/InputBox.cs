/*
 * A small fixed dialog asks for one text value under a caption. OK and Cancel set the dialog
 * result and are bound to Enter and Escape. TitleText and Item read and write the label and the
 * text box, so callers set them before showing the dialog and read Item afterwards.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DoasCore.Utils
{
	public class InputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textBoxInput;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public InputBox()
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
			// Disposes the component container only on an explicit dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelTitle = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxInput = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(208, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			// 
			// labelTitle
			// 
			this.labelTitle.Location = new System.Drawing.Point(8, 8);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(272, 16);
			this.labelTitle.TabIndex = 2;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(8, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// textBoxInput
			// 
			this.textBoxInput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxInput.Location = new System.Drawing.Point(8, 24);
			this.textBoxInput.Name = "textBoxInput";
			this.textBoxInput.Size = new System.Drawing.Size(272, 20);
			this.textBoxInput.TabIndex = 0;
			this.textBoxInput.Text = "";
			// 
			// InputBox
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(292, 96);
			this.Controls.Add(this.textBoxInput);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "InputBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter a parameter";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		public string TitleText
		{
			get
			{
				return this.labelTitle.Text;
			}
			set 
			{
				this.labelTitle.Text = value;
			}
		}
		/// <summary>
		/// Gives the text box content directly, with no trimming or validation.
		/// </summary>
		public string Item
		{
			get
			{
				return this.textBoxInput.Text;
			}
			set 
			{
				this.textBoxInput.Text = value;
			}
		}
	}
}
