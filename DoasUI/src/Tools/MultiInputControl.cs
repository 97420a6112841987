/*
 * Builds a vertical stack of typed input editors from a list of InputItem descriptions and reads
 * the entered values back. Setting Items creates one editor for each item, chosen by its TypeName,
 * and stores that editor in the item's Tag. Reading Items copies each editor's current value into
 * the item's Value, so Items must be set before it is read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DoasCore;
using DoasCore.Spectra;

namespace DoasUI.Tools {
	public class MultiInputControl : UserControl {
		/// <summary>
		/// Describes one field: the label text, the type name that picks the editor, the starting
		/// value, the bounds for numeric editors, and, in Tag, the editor created for it.
		/// </summary>
		public class InputItem {
			private object objValue   = null;
			private object objTag     = null;
			private object objMin     = null;
			private object objMax     = null;
			private string szDescription = "";
			private string szType        = "";
			private string szName        = "";

			public InputItem() {}

			public string Description {
				get {
					return szDescription;
				}
				set {
					szDescription = value;
				}
			}

			public string TypeName {
				get {
					return szType;
				}
				set {
					szType = value;
				}
			}

			public string Name {
				get {
					return szName;
				}
				set {
					szName = value;
				}
			}

			public object Value {
				get {
					return objValue;
				}
				set {
					objValue = value;
				}
			}

			public object Min {
				get {
					return objMin;
				}
				set {
					objMin = value;
				}
			}

			public object Max {
				get {
					return objMax;
				}
				set {
					objMax = value;
				}
			}

			public object Tag {
				get {
					return objTag;
				}
				set {
					objTag = value;
				}
			}
		}

		private InputItem[] iiItems;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MultiInputControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public InputItem[] Items {
			get {
				// Each Tag must hold the editor the setter stored there, or the cast fails.
				foreach (InputItem e in iiItems) {
					InputControl o = (InputControl) e.Tag;
					e.Value = o.Value;
				}

				return iiItems;
			}

			set {
				iiItems = value;

				// Removing the old editors lets the setter be called again with a new list.
				this.Controls.Clear();

				int nTop = 0;

				foreach (InputItem e in iiItems) {
					Control o =  null;

					switch (e.TypeName) {
						// Both spectrum type names get a selection control listing the keys in
						// Specbar.Spectra at the moment the items are set.
						case "ISpectrum":
						case "Spectrum":
							SelectControl s = new SelectControl();
							string[] akeys = new string[Specbar.Spectra.Count];
							Specbar.Spectra.Keys.CopyTo(akeys, 0);
							s.Items = akeys;
							o = s;
							break;
						case "double":
							DoubleInputControl d = new DoubleInputControl();
							d.Min = e.Min;
							d.Max = e.Max;
							o = d;
							break;
						case "int":
							IntegerInputControl i = new IntegerInputControl();
							i.Min = e.Min;
							i.Max = e.Max;
							o = i;
							break;
						case "bool":
							o = new BooleanInputControl();
							break;
						// Any unrecognised type name, including an empty one, gets a string
						// editor.
						default:
							o = new StringInputControl();
							break;
					}

					InputControl q = (InputControl) o;				
					q.Description = e.Description;
					q.Value       = e.Value;

					o.Location = new Point(0, nTop);
					// Editors stack top to bottom: if each is 24 pixels high, the second sits at
					// 24 and nTop ends at 48.
					nTop += o.Height;
					o.Width   = this.Width;
					e.Tag = o;

					this.Controls.Add(o);

					// The control only grows to fit the stack and never shrinks for a shorter
					// list.
					if (this.Height < nTop) {
						this.Height = nTop;
					}
				}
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
		private void InitializeComponent() {
			//
			// MultiInputControl
			//
			this.Name = "MultiInputControl";
			this.Size = new System.Drawing.Size(240, 24);
		}
		#endregion
	}
}
