/*
 * A modal dialog of strings with check boxes: set Items, show it, and read CheckedItems once it
 * returns OK. Both buttons close it through their DialogResult, with no click handlers.
 */
using System;
using System.Windows.Forms;

namespace DoasUI.Tools
{
	/// <summary>
	/// A dialog listing Items with check boxes; after OK, CheckedItems holds the checked ones.
	/// </summary>
	public class ListBox : Form
	{
		private CheckedListBox checkedListBox = new CheckedListBox();

		public ListBox()
		{
			Text = "Select";
			ClientSize = new System.Drawing.Size(280, 300);
			StartPosition = FormStartPosition.CenterParent;
			checkedListBox.SetBounds(8, 8, 264, 248);
			// One click toggles a box; without this, the first click only selects the row.
			checkedListBox.CheckOnClick = true;
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.SetBounds(116, 266, 76, 24);
			buttonOK.DialogResult = DialogResult.OK;
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(196, 266, 76, 24);
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { checkedListBox, buttonOK, buttonCancel });
		}

		public string[] Items
		{
			get
			{
				string[] aszItems = new string[checkedListBox.Items.Count];
				// The getter copies into a new array, so changing that array leaves the list
				// alone; CopyTo needs every item to be a string.
				checkedListBox.Items.CopyTo(aszItems, 0);
				return aszItems;
			}
			set
			{
				checkedListBox.Items.Clear();
				// Replacing the items also drops all earlier checks.
				checkedListBox.Items.AddRange(value);
			}
		}

		public CheckedListBox.CheckedItemCollection CheckedItems
		{
			get { return checkedListBox.CheckedItems; }
		}
	}
}
