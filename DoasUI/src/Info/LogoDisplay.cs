/*
 * A user control that shows an embedded image filling its whole area, with a status label anchored
 * near its bottom edge. The label starts out showing the application's product name and version,
 * and callers can replace that text through Status.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DoasUI.Info {
	public class LogoDisplay : UserControl {
		private System.Windows.Forms.Label	labelStatus;
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LogoDisplay() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// This has to come after InitializeComponent, because the label that Status writes to
			// is created there.
			Status = DefaultStatus;
		}

		[Browsable(false)]
		public string Status {
			get {
				return labelStatus.Text;
			}

			set {
				labelStatus.Text = value;
			}
		}

		[Browsable(false)]
		public string DefaultStatus {
			get {
				// Joins the product name and the version with a single space.
				return
					Application.ProductName + " " +
					Application.ProductVersion;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogoDisplay));
			this.labelStatus = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.labelStatus.BackColor = System.Drawing.SystemColors.Window;
			this.labelStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelStatus.Location = new System.Drawing.Point(124, 320);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(272, 16);
			this.labelStatus.TabIndex = 3;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(520, 360);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// LogoDisplay
			// 
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.pictureBox1);
			this.Name = "LogoDisplay";
			this.Size = new System.Drawing.Size(520, 360);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
