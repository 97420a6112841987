/*
 * Supplies labelled input fields behind one InputControl interface: a description label 104 pixels
 * wide with the input to its right, and an untyped Value. StringInputControl holds text.
 * DoubleInputControl reuses that text box, formatting and parsing with the current culture and
 * clamping to its optional bounds only when Value is read. IntegerInputControl uses a
 * NumericUpDown and clamps when Value is written.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace DoasUI.Tools
{
	/// <summary>
	/// One labelled input field of a MultiInputControl.
	/// </summary>
	public interface InputControl
	{
		string Description { get; set; }
		object Value { get; set; }
	}

	/// <summary>
	/// A labelled text field; the base of the number fields.
	/// </summary>
	public class StringInputControl : System.Windows.Forms.UserControl, InputControl
	{
		protected System.Windows.Forms.Label labelDescription = new System.Windows.Forms.Label();
		protected System.Windows.Forms.TextBox textBoxInput = new System.Windows.Forms.TextBox();

		public StringInputControl()
		{
			labelDescription.Location = new System.Drawing.Point(0, 4);
			labelDescription.Size = new System.Drawing.Size(104, 16);
			textBoxInput.Location = new System.Drawing.Point(104, 0);
			textBoxInput.Size = new System.Drawing.Size(112, 20);
			textBoxInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(labelDescription);
			Controls.Add(textBoxInput);
			Size = new System.Drawing.Size(216, 24);
		}

		public string Description
		{
			get { return labelDescription.Text; }
			set { labelDescription.Text = value; }
		}

		public virtual object Value
		{
			get { return textBoxInput.Text; }
			// Convert.ToString gives an empty string for null; formatting with the current culture
			// matches the parse in DoubleInputControl.
			set { textBoxInput.Text = Convert.ToString(value, CultureInfo.CurrentCulture); }
		}
	}

	/// <summary>
	/// A labelled number field for doubles, kept within Min and Max where they are given.
	/// </summary>
	public class DoubleInputControl : StringInputControl
	{
		private object objMin, objMax;

		public object Min { get { return objMin; } set { objMin = value; } }
		public object Max { get { return objMax; } set { objMax = value; } }

		public override object Value
		{
			get
			{
				double fValue;
				// Text that does not parse, an empty field included, reads as 0 before clamping;
				// for example, "abc" with Min 1 gives 1.
				if (!double.TryParse(textBoxInput.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fValue))
					fValue = 0.0;
				// Min is applied before Max, so with Min 5 and Max 2 every read gives 2.
				if (objMin != null)
					fValue = System.Math.Max(fValue, Convert.ToDouble(objMin));
				if (objMax != null)
					fValue = System.Math.Min(fValue, Convert.ToDouble(objMax));
				return fValue;
			}
			// Writing does not clamp: the text shows the value as given, and only a read applies
			// Min and Max. Null shows 0.
			set { base.Value = value == null ? 0.0 : Convert.ToDouble(value); }
		}
	}

	/// <summary>
	/// A labelled up-down field for integers between Min and Max.
	/// </summary>
	public class IntegerInputControl : System.Windows.Forms.UserControl, InputControl
	{
		private System.Windows.Forms.Label labelDescription = new System.Windows.Forms.Label();
		private System.Windows.Forms.NumericUpDown numericInput = new System.Windows.Forms.NumericUpDown();

		public IntegerInputControl()
		{
			labelDescription.Location = new System.Drawing.Point(0, 4);
			labelDescription.Size = new System.Drawing.Size(104, 16);
			numericInput.Location = new System.Drawing.Point(104, 0);
			numericInput.Size = new System.Drawing.Size(112, 20);
			numericInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			numericInput.Minimum = int.MinValue;
			numericInput.Maximum = int.MaxValue;
			Controls.Add(labelDescription);
			Controls.Add(numericInput);
			Size = new System.Drawing.Size(216, 24);
		}

		public object Min
		{
			get { return (int)numericInput.Minimum; }
			// Null restores the full int range the constructor set.
			set { numericInput.Minimum = value == null ? int.MinValue : Convert.ToDecimal(value); }
		}

		public object Max
		{
			get { return (int)numericInput.Maximum; }
			set { numericInput.Maximum = value == null ? int.MaxValue : Convert.ToDecimal(value); }
		}

		public string Description
		{
			get { return labelDescription.Text; }
			set { labelDescription.Text = value; }
		}

		public object Value
		{
			get { return (int)numericInput.Value; }
			set
			{
				decimal dValue = value == null ? 0 : Convert.ToDecimal(value);
				// The value is clamped first because NumericUpDown.Value throws outside Minimum to
				// Maximum; with Max 10, writing 25 gives 10. A string that is not a number makes
				// Convert.ToDecimal throw.
				numericInput.Value = System.Math.Max(numericInput.Minimum, System.Math.Min(numericInput.Maximum, dValue));
			}
		}
	}
}
