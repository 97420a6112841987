/*
 * Builds a fixed-size error dialog from an ExceptionInfo: a headline, the exception's message, and
 * a details box that is filled once, in the constructor, and starts hidden. The box holds every
 * exception of the inner chain with its type, message and the stack trace as
 * ExceptionInfo.GetStackTrace cuts and renames it, so StackTraceLastInnerType and
 * SetStackTraceRenameFile must be set before the form is created. The Details button toggles the
 * box and resizes the form; OK closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DoasCore.Utils.ExceptionHandling
{
	/// <summary>
	/// Shows an error: a headline, the message, and on "Details" the exception's type and
	/// stack trace (with those of its inner exceptions).
	/// </summary>
	public class ExceptionInfoForm : Form
	{
		private Label labelTitle = new Label();
		private Label labelMessage = new Label();
		private TextBox textBoxDetails = new TextBox();
		private Button buttonDetails = new Button();
		private Button buttonOK = new Button();

		public ExceptionInfoForm(ExceptionInfo info)
		{
			Text = "Error";
			ClientSize = new Size(480, 150);
			StartPosition = FormStartPosition.CenterParent;

			labelTitle.Text = "An error occurred. Click on \"Details\" to get further information about this error.";
			labelTitle.SetBounds(8, 8, 464, 32);
			labelMessage.Text = info.Exception.Message;
			labelMessage.SetBounds(8, 44, 464, 48);

			textBoxDetails.Multiline = true;
			textBoxDetails.ReadOnly = true;
			textBoxDetails.ScrollBars = ScrollBars.Both;
			textBoxDetails.WordWrap = false;
			// The box starts at y 132, below the 150-pixel client height, so it can only be seen
			// once OnDetails enlarges the form.
			textBoxDetails.SetBounds(8, 132, 464, 200);
			textBoxDetails.Visible = false;
			// Walks from the outer exception inward, so the outermost one comes first in the text.
			for (Exception ex = info.Exception; ex != null; ex = ex.InnerException)
				textBoxDetails.AppendText(ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + info.GetStackTrace(ex) + Environment.NewLine);

			buttonDetails.Text = "Details";
			buttonDetails.SetBounds(312, 100, 76, 24);
			buttonDetails.Click += new EventHandler(OnDetails);
			buttonOK.Text = "OK";
			buttonOK.SetBounds(396, 100, 76, 24);
			buttonOK.DialogResult = DialogResult.OK;
			AcceptButton = buttonOK;

			Controls.AddRange(new Control[] { labelTitle, labelMessage, textBoxDetails, buttonDetails, buttonOK });
		}

		/// <summary>The headline above the message.</summary>
		public string TitleText
		{
			get { return labelTitle.Text; }
			set { labelTitle.Text = value; }
		}

		/// <summary>The details text: types, messages and stack traces.</summary>
		public string Details
		{
			get { return textBoxDetails.Text; }
		}

		private void OnDetails(object sender, EventArgs e)
		{
			textBoxDetails.Visible = !textBoxDetails.Visible;
			// 340 is the box's top (132) plus its height (200) plus an 8-pixel margin.
			ClientSize = new Size(480, textBoxDetails.Visible ? 340 : 150);
		}
	}
}
