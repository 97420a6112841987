/*
 * Edits an AutoFileName object in place through a modal dialog. AutoFileNameObject must be set
 * before the dialog is shown: its setter copies the object's fields into the inputs, and OK writes
 * every input back into that same object before closing with DialogResult.OK. Cancel closes
 * without writing.
 */
using System;
using System.Windows.Forms;
using DoasCore.IO;

namespace DoasUI.Tools
{
	/// <summary>
	/// A dialog editing an AutoFileName in place: mode, base path, prefix, suffix, digits and
	/// files per folder. OK writes the fields back, Cancel leaves the object as it was.
	/// </summary>
	public class ConfigureAutoFileName : Form
	{
		private AutoFileName afnObject;
		private ComboBox comboBoxMode = new ComboBox();
		private TextBox textBoxBasePath = new TextBox();
		private TextBox textBoxPrefix = new TextBox();
		private TextBox textBoxSuffix = new TextBox();
		private NumericUpDown numericDigits = new NumericUpDown();
		private NumericUpDown numericFilesPerFolder = new NumericUpDown();

		public ConfigureAutoFileName()
		{
			Text = "Auto File Name";
			ClientSize = new System.Drawing.Size(320, 220);
			StartPosition = FormStartPosition.CenterParent;
			comboBoxMode.DropDownStyle = ComboBoxStyle.DropDownList;
			// The items are the GroupMode values themselves, so OnOK can cast SelectedItem
			// straight back.
			comboBoxMode.Items.AddRange(new object[] { GroupMode.FileNumber, GroupMode.StartDate, GroupMode.Manual });
			numericFilesPerFolder.Maximum = 1000000;
			// Minimum stays at the default 0, so NumberOfDigits must lie in 0 to 12 and
			// FilesPerFolder in 0 to 1000000 when the object is set, since NumericUpDown.Value
			// throws ArgumentOutOfRangeException outside its range.
			numericDigits.Maximum = 12;
			Control[] inputs = { comboBoxMode, textBoxBasePath, textBoxPrefix, textBoxSuffix, numericDigits, numericFilesPerFolder };
			string[] labels = { "Mode", "Base path", "Prefix", "Suffix", "Digits", "Files per folder" };
			// Row i sits 28 pixels below the one before, its label 4 pixels lower than its input
			// so the texts line up. The six rows end above the buttons at 186.
			for (int i = 0; i < inputs.Length; i++)
			{
				Label label = new Label();
				label.Text = labels[i];
				label.SetBounds(8, 12 + 28 * i, 100, 20);
				inputs[i].SetBounds(112, 8 + 28 * i, 200, 20);
				Controls.Add(label);
				Controls.Add(inputs[i]);
			}
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.SetBounds(156, 186, 76, 24);
			// OK has no DialogResult of its own: OnOK sets it only after writing the fields back,
			// and Enter reaches the same handler through AcceptButton.
			buttonOK.Click += new EventHandler(OnOK);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(236, 186, 76, 24);
			// A DialogResult on the button closes the modal dialog with no handler; CancelButton
			// makes Esc do the same.
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
		}

		public AutoFileName AutoFileNameObject
		{
			get { return afnObject; }
			set
			{
				afnObject = value;
				comboBoxMode.SelectedItem = value.Mode;
				textBoxBasePath.Text = value.BasePath;
				textBoxPrefix.Text = value.Prefix;
				textBoxSuffix.Text = value.Suffix;
				numericDigits.Value = value.NumberOfDigits;
				numericFilesPerFolder.Value = value.FilesPerFolder;
			}
		}

		private void OnOK(object sender, EventArgs e)
		{
			afnObject.Mode = (GroupMode)comboBoxMode.SelectedItem;
			afnObject.BasePath = textBoxBasePath.Text;
			afnObject.Prefix = textBoxPrefix.Text;
			afnObject.Suffix = textBoxSuffix.Text;
			afnObject.NumberOfDigits = (int)numericDigits.Value;
			afnObject.FilesPerFolder = (int)numericFilesPerFolder.Value;
			DialogResult = DialogResult.OK;
		}
	}
}
