/*
 * Presents spectrum data in a Windows Forms property grid and reads boolean input from a checkbox.
 * SpectrumFitResults wraps one spectrum and exposes its fit parameters as read-only strings.
 * PriotizedSpectrumPropertyTab adds a grid tab that keeps only the properties named in the static
 * PropertiesOrder list. It wraps each kept property so that sorting by display name follows that
 * list. BooleanInputControl puts a single checkbox behind the InputControl Description and Value
 * members.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using DoasCore.Spectra;
using DoasCore.Math;
using DoasCore.Math.Fit;
using DoasUI.Tools;

namespace DoasUI.Tools {
	/// <summary>
	/// Adapter for a property grid that shows the fit results of the spectrum held in specData as
	/// formatted text.
	/// </summary>
	public class SpectrumFitResults {
		protected Spectrum specData;
		/// <summary>
		/// General format with five significant digits, so 0.000123456 is shown as "0.00012346".
		/// </summary>
		protected readonly string szFormat = "g5";
		public SpectrumFitResults() {
		}
		public SpectrumFitResults( ISpectrum specInput ) {
			this.SelectedObject = specInput;
		}
		[Browsable(false)]
		public ISpectrum SelectedObject {
			set {
				// The cast throws when the value is not a Spectrum, so only Spectrum instances can
				// be selected.
				specData = (Spectrum)value;
			}
			get {
				return specData;
			}
		}
		[Category("Fit Results")]
		[Description("The fit coefficient parameter.")]
		public string Coefficient {
			get {
				// Each getter casts specData to ReferenceSpectrumFunction, so reading any property
				// needs a selected spectrum of that type.
				return ((ReferenceSpectrumFunction)specData).Coefficient.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The shift parameter.")]
		public string Shift {
			get {
				return ((ReferenceSpectrumFunction)specData).Shift.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The squeeze parameter.")]
		public string Squeeze {
			get {
				return ((ReferenceSpectrumFunction)specData).Squeeze.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The default start value of the fit coefficient parameter.")]
		public string CoefficientDefault {
			get {
				return ((ReferenceSpectrumFunction)specData).CoefficientDefault.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The default start value of the shift parameter.")]
		public string ShiftDefault {
			get {
				return ((ReferenceSpectrumFunction)specData).ShiftDefault.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The default start value of the squeeze parameter.")]
		public string SqueezeDefault {
			get {
				return ((ReferenceSpectrumFunction)specData).SqueezeDefault.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The error of the fit coefficient parameter.")]
		public string CoefficientError {
			get {
				return ((ReferenceSpectrumFunction)specData).CoefficientError.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The error of the shift parameter.")]
		public string ShiftError {
			get {
				return ((ReferenceSpectrumFunction)specData).ShiftError.ToString( szFormat );
			}
		}
		[Category("Fit Results")]
		[Description("The error of the squeeze parameter.")]
		public string SqueezeError {
			get {
				return ((ReferenceSpectrumFunction)specData).SqueezeError.ToString( szFormat );
			}
		}
	}

	/// <summary>
	/// Property-grid tab that shows only the properties listed in PropertiesOrder, numbered in that
	/// order and grouped under one category.
	/// </summary>
	public class PriotizedSpectrumPropertyTab : PropertyTab {

		public static readonly string Name = "Prioritized Properties";

		protected Bitmap image;

		public PriotizedSpectrumPropertyTab() {
			// Loads the tab icon from an embedded resource; the constructor fails if that resource
			// is missing.
			image = new Bitmap( this.GetType().Assembly.GetManifestResourceStream( "DoasUI.Images.PrioritizedProps.bmp" ) );
		}
		public override Bitmap Bitmap {
			get {
				return image;
			}
		}
		/// <summary>
		/// Static list shared by every tab instance; it must be assigned before GetProperties runs,
		/// because TrimProperties reads its Length.
		/// </summary>
		public static string [] PropertiesOrder;

		public override string TabName {
			get {
				return Name;
			}
		}

		public override string HelpKeyword {
			get {
				return "Prioritization";
			}
		}

		public override PropertyDescriptorCollection GetProperties( object component ) {
			return TrimProperties( TypeDescriptor.GetProperties( component ) );
		}

		public override PropertyDescriptorCollection GetProperties( object component, Attribute[] attributes ) {
			return TrimProperties( TypeDescriptor.GetProperties( component, attributes ) );
		}

		protected PropertyDescriptorCollection TrimProperties( PropertyDescriptorCollection props ) {

			// Moves the listed properties to the front in list order before filtering, so k
			// numbers them in that order.
			props = props.Sort( PropertiesOrder );

			PropertyDescriptorCollection newList = new PropertyDescriptorCollection( null );

			// Numbering starts at 1 because DisplayName adds a prefix only when order is above
			// zero.
			int k = 1;
			for ( int i = 0 ; i < props.Count ; i++ ) {
				for ( int j = 0 ; j < PropertiesOrder.Length ; j++ ) {
					// Matching is on DisplayName; the break adds each property at most once, even
					// if the list repeats a name.
					if ( PropertiesOrder[j].Equals( props[i].DisplayName ) ) {
						newList.Add( new PrioritizedPropertyDescriptor( props[i], k++ ) );
						break;
					}
				}
			}
			return newList;
		}

		/// <summary>
		/// Wraps a property, passes value access through to the wrapped source, and changes only
		/// the display name and the category.
		/// </summary>
		public class PrioritizedPropertyDescriptor : PropertyDescriptor {

			protected PropertyDescriptor source;
			protected int order = -1;

			public PrioritizedPropertyDescriptor( PropertyDescriptor src, int ord )
				: base( src ) {
				source = src;
				this.order = ord;
			}

			public override string DisplayName {
				get {
					// Looks at the immediate caller: when a method named Compare is sorting, it
					// returns the numbered name, and everywhere else it returns the plain name.
					StackTrace st = new StackTrace( false );
					bool inCompare = false;
					if ( st.FrameCount >= 2 ) {
						string frame2 = st.GetFrame( 1 ).GetMethod().Name;
						if ( frame2 == "Compare" ) {
							inCompare = true;
						}
					}
					if ( inCompare && order > 0 ) {
						// Pads numbers below 10 with a space so that string order follows number
						// order; order 3 gives " 3. Name", which sorts before "12. Name" because a
						// space sorts before digits.
						return (order < 10 ? " " : "") + order.ToString() + ". " + source.DisplayName;
					}
					return source.DisplayName;
				}
			}

			public override string Category {
				get {
					// Every wrapped property reports the same category, so all of them fall into
					// one group.
					return "Prioritized";
				}
			}

			/// <summary>
			/// This member and those below forward to the wrapped descriptor unchanged.
			/// </summary>
			public override void SetValue( object component, object value ) {
				source.SetValue( component, value );
			}

			public override object GetValue( object component ) {
				return source.GetValue( component );
			}

			public override bool CanResetValue( object component ) {
				return source.CanResetValue( component );
			}

			public override Type ComponentType {
				get {
					return source.ComponentType;
				}
			}

			public override bool IsReadOnly {
				get {
					return source.IsReadOnly;
				}
			}

			public override Type PropertyType {
				get {
					return source.PropertyType;
				}
			}

			public override void ResetValue( object component ) {
				source.ResetValue( component );
			}

			public override bool ShouldSerializeValue( object component ) {
				return source.ShouldSerializeValue( component );
			}
		}
	}

	/// <summary>
	/// InputControl for a yes/no value, where Description is the checkbox caption and Value is its
	/// checked state.
	/// </summary>
	public class BooleanInputControl : System.Windows.Forms.UserControl, InputControl {
		private System.Windows.Forms.CheckBox checkBoxInput;
		private System.ComponentModel.Container components = null;

		public BooleanInputControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Container components are disposed only on an explicit Dispose, not during
			// finalization.
			if ( disposing ) {
				if ( components != null ) {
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
			this.checkBoxInput = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxInput
			// 
			this.checkBoxInput.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxInput.Location = new System.Drawing.Point( 0, 0 );
			this.checkBoxInput.Name = "checkBoxInput";
			this.checkBoxInput.Size = new System.Drawing.Size( 216, 16 );
			this.checkBoxInput.TabIndex = 0;
			this.checkBoxInput.Text = "checkBoxInput";
			// 
			// BooleanInputControl
			// 
			this.Controls.Add( this.checkBoxInput );
			this.Name = "BooleanInputControl";
			this.Size = new System.Drawing.Size( 216, 16 );
			this.ResumeLayout( false );

		}
		#endregion

		public string Description {
			set {
				checkBoxInput.Text = value;
			}
			get {
				return checkBoxInput.Text;
			}
		}

		public object Value {
			get {
				// Returns a boxed bool, so callers get true or false as an object.
				return checkBoxInput.Checked;
			}
			set {
				// Convert.ToBoolean accepts a bool or the text "true"/"false"; input that it
				// cannot convert, such as "yes", throws, and the catch then clears the checkbox.
				try {
					checkBoxInput.Checked = Convert.ToBoolean( value );
				} catch ( Exception ) {
					checkBoxInput.Checked = false;
				}
			}
		}
	}
}
