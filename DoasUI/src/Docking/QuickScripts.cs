/*
 * Shows thirty keyboard shortcuts (F2 to F10 with no modifier, Shift or Ctrl, plus Windows+F2 to
 * F4), each of which can be bound to a script file that a ScriptControl runs when the shortcut is
 * pressed. The constructor reads the bound file names and a system-wide flag from the user
 * configuration. It builds one list row per shortcut and registers a Win32 hotkey for each bound
 * row, with 100 plus the row index as the hotkey id. WndProc receives WM_HOTKEY, and ProcessHotkey
 * turns the id back into a row and starts that row's script. Browsing or deleting a row
 * re-registers or releases its hotkey, and Dispose releases every hotkey and writes the names and
 * flag back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DoasCore.Utils;
using DoasCore.Utils.Win32.Native;


namespace DoasUI.Docking
{
	/// <summary>
	/// Summary description for QuickScript.
	/// </summary>
	public class QuickScripts : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Key assignment structure
		/// </summary>
		internal class HotKeyAssignment
		{
			/// <summary>
			/// A new assignment means plain F2 with no modifier until a key and modifier are
			/// assigned.
			/// </summary>
			private User32.KeyModifiers		kmModifier = 0;
			private Keys					key = Keys.F2;

			public HotKeyAssignment()
			{
			}

			public HotKeyAssignment(Keys keyAssign, User32.KeyModifiers kmAssign)
			{
				Key = keyAssign;
				Modifier = kmAssign;
			}

			public Keys Key
			{
				get
				{
					return key;
				}

				set
				{
					key = value;
				}
			}

			public User32.KeyModifiers Modifier
			{
				get
				{
					return kmModifier;
				}

				set
				{
					kmModifier = value;
				}
			}
		}


		/// <summary>
		/// Hotkey ids are this base plus the row index, so row 13 gets id 113; ProcessHotkey
		/// subtracts the base again to find the row.
		/// </summary>
		private const int				iHotkeyBaseID = 100;
		private const int				iMaxHotKeys = 30;
		/// <summary>
		/// Placeholder shown in unbound rows; it is saved to the configuration as is, and
		/// IsValidScript treats it as unbound when it is read back.
		/// </summary>
		private const string			szNotUsed = "not used";

		private ColumnHeader columnHeaderShortcut;
		private ColumnHeader columnHeaderScript;
		private ListView listViewScripts;
		private System.Windows.Forms.ToolTip toolTipQuickScripts;
		private System.Windows.Forms.CheckBox checkBoxSystemWide;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private ContextMenu contextMenuList;
		private MenuItem menuItemDelete;
		private OpenFileDialog openFileDialogSelectScript;
		/// <summary>
		/// Set from outside through the ScriptControl property; while it is null, hotkeys still
		/// arrive but start nothing.
		/// </summary>
		private ScriptControl			scScript;
		private MenuItem menuItemBrowse;
		private MenuItem menuItem1;
		/// <summary>
		/// Holds the QuickScripts section; the constructor reads the same keys that Dispose writes
		/// back.
		/// </summary>
		private DoasCore.Utils.IConfiguration			confUser;
		/// <summary>
		/// The last file chosen in the dialog, offered again when an unbound row is browsed.
		/// </summary>
		private string					szLastFile;
		private string					szDefaultPath;

		/// <summary>
		/// Modifier prefixes paired with their flags. The row number divided by nine selects the
		/// entry, so the thirty rows reach only the first four entries.
		/// </summary>
		object[,] objModifiers = 
		{
			{"", User32.KeyModifiers.None},
			{"Shift+", User32.KeyModifiers.Shift},
			{"Ctrl+", User32.KeyModifiers.Control},
			{"Windows+", User32.KeyModifiers.Windows},
			{"Shift+Ctrl+", User32.KeyModifiers.Shift|User32.KeyModifiers.Control},
			{"Shift+Alt+", User32.KeyModifiers.Shift|User32.KeyModifiers.Alt},
			{"Shift+Windows+", User32.KeyModifiers.Shift|User32.KeyModifiers.Windows},
			{"Ctrl+Alt+", User32.KeyModifiers.Control|User32.KeyModifiers.Alt},
			{"Shift+Ctrl+Alt+", User32.KeyModifiers.Shift|User32.KeyModifiers.Control|User32.KeyModifiers.Alt}
		};


		public QuickScripts()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			confUser = ConfigurationFactory.CreateConfiguration(typeof(QuickScripts).Assembly);
			confUser.Section = "QuickScripts";
			checkBoxSystemWide.Checked = confUser.GetBoolean("SystemWideKeys", checkBoxSystemWide.Checked);

			// Load script files from configuration
			string[]				aszScripts = confUser.GetStringArray("Scripts", new string[0]);
			ListViewItem[]			alvi = new ListViewItem[iMaxHotKeys];

			for (int i = 0; i < iMaxHotKeys; i++)
			{
				// For example, i = 13 gives modifier entry 1 and key number 2 + 4 = 6, so the row
				// reads Shift+F6; i = 27 gives Windows+F2.
				int					iModifier = i/9;
				int					iFKeyNo = 2 + (i % 9);
				if (iModifier >= objModifiers.Length)
					break;
				string				szShortcut = (string) objModifiers[iModifier,0] + "F" + iFKeyNo;
				// Rows beyond the stored array, and null or empty entries, all become the
				// placeholder.
				string				szScript = (aszScripts.Length > i) ? aszScripts[i] : szNotUsed;

				if (szScript == null || szScript == "")
					szScript = szNotUsed;
				alvi[i] = new ListViewItem(new string[]{szShortcut, szScript}, -1, Color.Empty, SystemColors.InactiveBorder, null);	// add list view item
				// Keys.F2 to Keys.F10 are consecutive enum values, so adding i % 9 gives the same
				// key that the row text names.
				alvi[i].Tag = new HotKeyAssignment((Keys) (Keys.F2 + (i % 9)), (User32.KeyModifiers) objModifiers[iModifier,1]);
				alvi[i].StateImageIndex = 0;
				alvi[i].UseItemStyleForSubItems = false;

				if (IsValidScript(alvi[i].SubItems[1].Text))
				{
					// The index is passed explicitly because the item is not in the list yet, so
					// its Index is still -1.
					SetHotKey(alvi[i], i);		// setup hotkeys
				}
				else
					alvi[i].SubItems[1].ForeColor = SystemColors.GrayText;
			}

			listViewScripts.Items.AddRange(alvi);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unregister all hotkeys
				string[]				aszFiles = new String[listViewScripts.Items.Count];

				// Every row is unregistered, bound or not. Its text is stored at its row position,
				// so the saved array lines up with the ids on the next load.
				foreach (ListViewItem lvi in listViewScripts.Items)		// release all hot keys
				{
					ReleaseHotKey(lvi);
					aszFiles[lvi.Index] = lvi.SubItems[1].Text;
				}

				confUser.SetStringArray("Scripts", aszFiles);	// save hotkey assignments
				confUser.SetBoolean("SystemWideKeys", checkBoxSystemWide.Checked);
				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listViewScripts = new System.Windows.Forms.ListView();
			this.columnHeaderShortcut = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderScript = new System.Windows.Forms.ColumnHeader();
			this.contextMenuList = new System.Windows.Forms.ContextMenu();
			this.menuItemBrowse = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.toolTipQuickScripts = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxSystemWide = new System.Windows.Forms.CheckBox();
			this.openFileDialogSelectScript = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// listViewScripts
			// 
			this.listViewScripts.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.listViewScripts.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listViewScripts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnHeaderShortcut,
																							   this.columnHeaderScript});
			this.listViewScripts.ContextMenu = this.contextMenuList;
			this.listViewScripts.FullRowSelect = true;
			this.listViewScripts.GridLines = true;
			this.listViewScripts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewScripts.Location = new System.Drawing.Point(0, 32);
			this.listViewScripts.Name = "listViewScripts";
			this.listViewScripts.Size = new System.Drawing.Size(568, 248);
			this.listViewScripts.TabIndex = 0;
			this.toolTipQuickScripts.SetToolTip(this.listViewScripts, "Double click to associate a script file with a shortcut.");
			this.listViewScripts.View = System.Windows.Forms.View.Details;
			this.listViewScripts.DoubleClick += new System.EventHandler(this.listViewScripts_DoubleClick);
			// 
			// columnHeaderShortcut
			// 
			this.columnHeaderShortcut.Text = "Hotkey";
			this.columnHeaderShortcut.Width = 80;
			// 
			// columnHeaderScript
			// 
			this.columnHeaderScript.Text = "Script";
			this.columnHeaderScript.Width = 500;
			// 
			// contextMenuList
			// 
			this.contextMenuList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemBrowse,
																							this.menuItem1,
																							this.menuItemDelete});
			// 
			// menuItemBrowse
			// 
			this.menuItemBrowse.Index = 0;
			this.menuItemBrowse.Text = "&Browse";
			this.menuItemBrowse.Click += new System.EventHandler(this.listViewScripts_DoubleClick);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 2;
			this.menuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// checkBoxSystemWide
			// 
			this.checkBoxSystemWide.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxSystemWide.Location = new System.Drawing.Point(8, 8);
			this.checkBoxSystemWide.Name = "checkBoxSystemWide";
			this.checkBoxSystemWide.Size = new System.Drawing.Size(192, 16);
			this.checkBoxSystemWide.TabIndex = 1;
			this.checkBoxSystemWide.Text = "Use system wide hot keys";
			this.checkBoxSystemWide.Visible = false;
			// 
			// openFileDialogSelectScript
			// 
			this.openFileDialogSelectScript.DefaultExt = "js";
			this.openFileDialogSelectScript.Filter = "JScript Files (*.js;*.jsp)|*.js;*.jsp|JScript (*.js)|*.js|JScript Project (*.jsp)" +
				"|*.jsp|All files (*.*)|*.*";
			this.openFileDialogSelectScript.RestoreDirectory = true;
			this.openFileDialogSelectScript.Title = "Select a quick script";
			// 
			// QuickScripts
			// 
			this.Controls.Add(this.checkBoxSystemWide);
			this.Controls.Add(this.listViewScripts);
			this.Name = "QuickScripts";
			this.Size = new System.Drawing.Size(568, 280);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg) 
			{
				// WM_HOTKEY carries the registered id in WParam.
				case 0x0312:					// WM_HOTKEY
				{
					// Without the system-wide option, a hotkey acts only while one of this
					// application's forms is active. The checkbox is hidden, so its value comes
					// only from the configuration.
					if (checkBoxSystemWide.Checked
						|| Form.ActiveForm != null)
					{
						ProcessHotkey(m.WParam);
					}
	
					break;
				}
			}

			// The message always reaches the base handler, whether or not it was a hotkey.
			base.WndProc(ref m);
		}

		/// <summary>
		/// Process hotkey request
		/// </summary>
		/// <param name="ipParam">Hotkey id</param>
		protected void ProcessHotkey(IntPtr ipParam)
		{
			// Reverses the id scheme, so id 113 selects row 13.
			int 				iScriptIndex = ipParam.ToInt32() - iHotkeyBaseID;

			if (scScript != null)
			{
				// Only one script runs at a time; a hotkey pressed while another script runs just
				// shows an error.
				if (scScript.IsScriptRunning)
				{
					MessageBox.Show("Another script is still running!\n\nPlease stop all scripts first.", "QuickScript", MessageBoxButtons.OK, MessageBoxIcon.Error);

					return;
				}

				if (IsValidScript(listViewScripts.Items[iScriptIndex].SubItems[1].Text))
				{
					if (!scScript.StartScript(listViewScripts.Items[iScriptIndex].SubItems[1].Text))		// start script
					{
						MessageBox.Show("An unknown error occured during startup of a QuickScript", "QuickScript", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		#region Event Handlers

		private void listViewScripts_DoubleClick(object sender, System.EventArgs e)
		{
			if (listViewScripts.SelectedItems.Count >= 1)
			{
				// The dialog opens on the row's current file, or on the last chosen file when the
				// row is unbound.
				if (IsValidScript(listViewScripts.SelectedItems[0].SubItems[1].Text))
					openFileDialogSelectScript.FileName = listViewScripts.SelectedItems[0].SubItems[1].Text;
				else
					openFileDialogSelectScript.FileName = szLastFile;

				if (openFileDialogSelectScript.ShowDialog() == DialogResult.OK)
				{
					szLastFile = openFileDialogSelectScript.FileName;
					ListViewItem			lviSelected = listViewScripts.SelectedItems[0];
					// The row's old registration under this id is dropped before the new file is
					// assigned and the same key is registered again below.
					if (IsValidScript(lviSelected.SubItems[1].Text))
					{
						User32.UnregisterHotKey(Handle, iHotkeyBaseID + lviSelected.Index);
					}
					lviSelected.SubItems[1].Text = openFileDialogSelectScript.FileName;
					lviSelected.SubItems[1].ForeColor = SystemColors.ControlText;
					SetHotKey(lviSelected);
				}
			}
		}

		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			if (listViewScripts.SelectedItems.Count >= 1)
			{
				foreach (ListViewItem lviSelected in listViewScripts.SelectedItems)
				{
					// An unbound row ends the whole handler, so any selected rows after it are
					// left unchanged.
					if (!IsValidScript(lviSelected.SubItems[1].Text))
						return;

					lviSelected.SubItems[1].Text = szNotUsed;
					lviSelected.SubItems[1].ForeColor = SystemColors.GrayText;
					ReleaseHotKey(lviSelected);
				}
			}
		}

		#endregion

		/// <summary>
		/// Setup Hotkey
		/// </summary>
		/// <param name="lviItem"></param>
		private void SetHotKey(ListViewItem lviItem)
		{
			// Uses the row's current position, so the item must already be in the list.
			SetHotKey(lviItem, lviItem.Index);
		}

		private void SetHotKey(ListViewItem lviItem, int iIndex)
		{
			HotKeyAssignment		hkasHotKey = (HotKeyAssignment) lviItem.Tag;
			User32.RegisterHotKey(Handle, iHotkeyBaseID + iIndex, hkasHotKey.Modifier, hkasHotKey.Key);
		}
		/// <summary>
		/// Release hotkey binding
		/// </summary>
		/// <param name="lviItem"></param>
		private void ReleaseHotKey(ListViewItem lviItem)
		{
			// The id comes from the row position alone, so it matches the one SetHotKey used for
			// that row.
			User32.UnregisterHotKey(Handle, iHotkeyBaseID + lviItem.Index);
		}

		#region Public Accessors

		/// <summary>
		/// Script control object
		/// </summary>
		public ScriptControl ScriptControl
		{
			get
			{
				return scScript;
			}

			set
			{
				scScript = value;
			}
		}

		// Check whether shortcut is bound to a script file
		protected bool IsValidScript(string szScript)
		{
			// Any non-empty text other than the placeholder counts as bound; the file itself is
			// not checked.
			return (szScript != null && szScript != "" && szScript != szNotUsed);
		}

		/// <summary>
		/// Default path to start the File Open Dialog
		/// </summary>
		public string DefaultPath
		{
			get
			{
				return szDefaultPath;
			}

			set
			{
				szDefaultPath = value;
				// This also sets where the file dialog starts; with RestoreDirectory on, browsing
				// leaves the process working directory unchanged.
				openFileDialogSelectScript.InitialDirectory = value;
			}
		}

		#endregion
	}


}
