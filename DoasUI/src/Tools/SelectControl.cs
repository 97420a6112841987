/*
 * Provides a labelled drop-down list for choosing one string, exposed as Description, Items and
 * Value. Setting Items replaces every entry, and reading it returns a new array copied from the
 * list. Value reads the selected text, or null when nothing is selected, and is written by
 * converting the value to a string. Because the list style is DropDownList, the user can only
 * choose existing entries.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DoasUI.Tools
{
	/// <summary>
	/// Zusammenfassung für SelectControl.
	/// </summary>
	public class SelectControl : System.Windows.Forms.UserControl, InputControl
	{
		private System.Windows.Forms.Label labelDescription;

		private System.Windows.Forms.ComboBox comboBoxSelect;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SelectControl()
		{
			// Erforderlich für die Unterstützung des Windows Forms-Designer
			InitializeComponent();
		}

		/// <summary>
		/// Bereinigung der verwendeten Ressourcen.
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
			this.labelDescription = new System.Windows.Forms.Label();
			this.comboBoxSelect = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labelDescription
			// 
			this.labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelDescription.Location = new System.Drawing.Point(0, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(192, 16);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "label1";
			// 
			// comboBoxSelect
			// 
			this.comboBoxSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSelect.Location = new System.Drawing.Point(0, 24);
			this.comboBoxSelect.Name = "comboBoxSelect";
			this.comboBoxSelect.Size = new System.Drawing.Size(192, 21);
			this.comboBoxSelect.TabIndex = 1;
			// 
			// SelectControl
			// 
			this.Controls.Add(this.comboBoxSelect);
			this.Controls.Add(this.labelDescription);
			this.Name = "SelectControl";
			this.Size = new System.Drawing.Size(192, 48);
			this.ResumeLayout(false);

		}
		#endregion

		public string Description
		{
			get 
			{
				return labelDescription.Text;
			}

			set 
			{
				labelDescription.Text = value;
			}
		}

		public string[] Items
		{
			get 
			{
				// The result is a new array each time, so changing it leaves the list unchanged.
				string[] items = new string[comboBoxSelect.Items.Count];
				comboBoxSelect.Items.CopyTo(items, 0);
				return items;
			}

			set 
			{
				// Clearing first means duplicate entries from earlier assignments never
				// accumulate.
				comboBoxSelect.Items.Clear();
				comboBoxSelect.Items.AddRange(value);
			}
		}

		public object Value
		{
			get 
			{
				// Returns the item's text as a string, or null when
				// nothing is selected.
				if (comboBoxSelect.SelectedItem == null)
					return null;
				return comboBoxSelect.SelectedItem.ToString();
			}

			set 
			{
				try 
				{
					// The value is converted to a string before the lookup, so a number and its
					// text form select the same entry; if the assignment throws, the selection is
					// cleared instead.
					comboBoxSelect.SelectedItem = System.Convert.ToString(value);
				}
				catch(Exception) 
				{
					comboBoxSelect.SelectedItem = null;
				}
			}
		}
	}
}
