/*
 * Shows the progress of long operations reported through the static events of
 * DoasCore.HMI.ProgressBar, using a label, a bar and a Cancel button. A Created event shows the
 * control and enables Cancel, and Changed events copy the range, value and text from the sender.
 * CheckCancel events hand the Cancel flag back to the sender, and Disposed resets and hides the
 * control. Once the window handle exists, each event handler forwards to its callback on the UI
 * thread through Invoke; otherwise the callback runs directly on the calling thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DoasCore.HMI;

namespace DoasUI.Tools
{
	/// <summary>
	/// Summary description for ProgressBar.
	/// </summary>
	public class ProgressBar : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ProgressBar progressBarStatus;
		private System.Windows.Forms.Button 	buttonCancel;
		/// <summary>
		/// Set by the Cancel button and cleared only when a new progress bar is created, so it
		/// stays true until then.
		/// </summary>
		private bool							bCancelPressed = false;
		private System.Windows.Forms.Label		labelText;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ProgressBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			DoasCore.HMI.ProgressBar.ProgressBarChangedEvent += new ProgressBarEventHandler(OnProgressBarChanged);
			DoasCore.HMI.ProgressBar.ProgressBarCreatedEvent += new ProgressBarEventHandler(OnProgressBarCreated);
			DoasCore.HMI.ProgressBar.ProgressBarDisposedEvent += new ProgressBarEventHandler(OnProgressBarDisposed);
			DoasCore.HMI.ProgressBar.ProgressBarCheckCancelEvent += new ProgressBarEventHandler(OnProgressBarCheckCancel);

			// Cancel stays disabled until a progress bar is created.
			buttonCancel.Enabled = false;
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
			this.progressBarStatus = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBarStatus
			// 
			this.progressBarStatus.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.progressBarStatus.Location = new System.Drawing.Point(96, 6);
			this.progressBarStatus.Name = "progressBarStatus";
			this.progressBarStatus.Size = new System.Drawing.Size(200, 12);
			this.progressBarStatus.TabIndex = 0;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonCancel.Location = new System.Drawing.Point(304, 4);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 16);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelText
			// 
			this.labelText.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.labelText.Location = new System.Drawing.Point(0, 6);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(96, 12);
			this.labelText.TabIndex = 2;
			this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ProgressBar
			// 
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.progressBarStatus);
			this.Name = "ProgressBar";
			this.Size = new System.Drawing.Size(368, 24);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			bCancelPressed = true;
		}

		#region Progress Bar event handlers

		private void OnProgressBarCreated(IProgressBar pbSender)
		{
			if (IsHandleCreated)
			{
				// Invoke blocks until the callback has run on the UI thread, so the reporting
				// operation waits for the display to update.
				Invoke(new ProgressBarEventHandler(OnProgressBarCreatedCallback), new object[]{pbSender});
				return;
			}
			OnProgressBarCreatedCallback(pbSender);
		}
		private void OnProgressBarCreatedCallback(IProgressBar pbSender)
		{
			lock (this)
			{

				Visible = true;
				bCancelPressed = false;
				buttonCancel.Enabled = true;
			}
		}

		private void OnProgressBarDisposed(IProgressBar pbSender)
		{
			if (IsHandleCreated)
			{
				Invoke(new ProgressBarEventHandler(OnProgressBarDisposedCallback), new object[]{pbSender});
				return;
			}
			OnProgressBarDisposedCallback(pbSender);
		}
		private void OnProgressBarDisposedCallback(IProgressBar pbSender)
		{
			lock (this)
			{
				progressBarStatus.Value = progressBarStatus.Minimum;
				labelText.Text = "";
				buttonCancel.Enabled = false;
				Visible = false;
			}
		}

		private void OnProgressBarChanged(IProgressBar pbSender)
		{
			if (IsHandleCreated)
			{
				Invoke(new ProgressBarEventHandler(OnProgressBarChangedCallback), new object[]{pbSender});
				return;
			}
			OnProgressBarChangedCallback(pbSender);
		}
		private void OnProgressBarChangedCallback(IProgressBar pbSender)
		{
			lock (this)
			{
				// The value is assigned after both limits so it is checked against the new range;
				// a value outside that range throws.
				progressBarStatus.Maximum = pbSender.Maximum;
				progressBarStatus.Minimum = pbSender.Minimum;
				progressBarStatus.Value = pbSender.CurrentValue;
				labelText.Text = pbSender.Text;

				// Processes pending window messages, so the bar repaints and a Cancel click is
				// seen even while the operation keeps the UI thread busy.
				Application.DoEvents();
			}
		}

		private void OnProgressBarCheckCancel(IProgressBar pbSender)
		{
			if (IsHandleCreated)
			{
				Invoke(new ProgressBarEventHandler(OnProgressBarCheckCancelCallback), new object[]{pbSender});
				return;
			}
			OnProgressBarCheckCancelCallback(pbSender);
		}
		private void OnProgressBarCheckCancelCallback(IProgressBar pbSender)
		{
			lock (this)
			{
				// The operation learns of a cancel only when it raises this event and reads the
				// flag back.
				pbSender.CancelPressed = bCancelPressed;
			}
		}

		#endregion

		#region Public Accessors

		public bool CancelPressed
		{
			get
			{
				return bCancelPressed;
			}

			set
			{
				bCancelPressed = value;
			}
		}

		#endregion
	}
}
