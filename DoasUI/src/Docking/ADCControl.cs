/*
 * Shows each channel of an IADC device as a row in a two-column list of channel name and value,
 * and lets the user read the values again. Assigning Device rebuilds every row from the device.
 * The Refresh button only rewrites the value cell of rows that already exist, so it assumes the
 * rows built by the last non-null Device assignment still match NumADCChannels.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DoasCore.Device;

namespace DoasUI.Docking
{
	/// <summary>
	/// Zusammenfassung für ADCControl.
	/// </summary>
	public class ADCControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Button buttonRefresh;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IADC adcDevice = null;

		public ADCControl()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
		}

		/// <summary>
		/// Die Bereinigung aller verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.GridLines = true;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(168, 144);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Channel";
			this.columnHeader1.Width = 80;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 80;
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRefresh.Location = new System.Drawing.Point(8, 144);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(152, 24);
			this.buttonRefresh.TabIndex = 1;
			this.buttonRefresh.Text = "Refresh";
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// ADCControl
			// 
			this.Controls.Add(this.buttonRefresh);
			this.Controls.Add(this.listView1);
			this.Name = "ADCControl";
			this.Size = new System.Drawing.Size(168, 176);
			this.ResumeLayout(false);

		}
		#endregion

		public DoasCore.Device.IADC Device
		{
			get { return adcDevice;}
			set 
			{
				adcDevice = value;

				// Assigning null keeps the previous rows on screen; UpdateInfo runs only when a
				// device is given.
				if (adcDevice != null)
				{
					UpdateInfo();
				}
			}
		}

		private void UpdateInfo()
		{
			listView1.Items.Clear();
			for(int i = 0; i < adcDevice.NumADCChannels; i++)
			{
				// The value is formatted with two decimals and the unit is appended with no space,
				// so a reading of 3.14159 with unit "V" shows as "3.14V".
				ListViewItem lvi = new ListViewItem(new string [] {adcDevice.ADCChannelNames[i], adcDevice.GetADCChannel(i).ToString("f2") + adcDevice.ADCChannelUnits[i]});
				listView1.Items.Add(lvi);
			}
		}

		private void buttonRefresh_Click(object sender, System.EventArgs e)
		{
			if (adcDevice == null)
			{
				return;
			}
			for (int i=0; i < adcDevice.NumADCChannels; i++)
			{
				// Updates row i in place through SubItems[1], the Value column, so row i must
				// already exist from UpdateInfo.
				listView1.Items[i].SubItems[1].Text = adcDevice.GetADCChannel(i).ToString("f2") + adcDevice.ADCChannelUnits[i];
			}
		}
	}
}
