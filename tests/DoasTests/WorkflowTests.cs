/*
 * Tests fit and calibration workflows through their panels and dialogs. These cover starting a fit
 * sequence without a scenario, editing a fit reference's coefficient modes, and fitting a
 * calibration polynomial in the wizard. A DialogCloser is active around each action that can open
 * a modal message or error dialog, so the action returns and its text can be checked. The Wizard
 * helper enters data through the assistant's own controls, and results are read back through
 * UiTests.Field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using DoasCore.Math;
using DoasCore.Math.Fit;
using DoasCore.Utils.ExceptionHandling;
using DoasUI.Docking;
using DoasUI.Tools;
using Xunit;

namespace DoasTests
{
	public class WorkflowTests
	{
		/// <summary>Closes the modal dialogs that open while it runs and keeps their text (and the thread they are on).</summary>
		internal sealed class DialogCloser : IDisposable
		{
			public readonly List<string> Texts = new List<string>();
			/// <summary>
			/// A Windows Forms timer ticks on its thread's message loop, which a modal dialog keeps
			/// pumping. The tick therefore still runs while the call that opened the dialog is
			/// blocked.
			/// </summary>
			private readonly Timer timer = new Timer();

			public DialogCloser()
			{
				timer.Interval = 200;
				timer.Tick += (s, e) =>
				{
					// Copies OpenForms first, because closing a form removes it from that
					// collection during the loop.
					foreach (Form form in new List<Form>(EnumerateForms()))
						if (form is ExceptionInfoForm || form.GetType().Name.Contains("MessageBox"))
						{
							// Error dialogs contribute their details. Other matches contribute
							// their title followed by the text of every nested control.
							Texts.Add((form.InvokeRequired ? "on another thread: " : "") + (form is ExceptionInfoForm ? ((ExceptionInfoForm)form).Details : form.Text + " " + string.Join(" ", Labels(form))));
							form.Close();
						}
				};
				timer.Start();
			}

			private static IEnumerable<Form> EnumerateForms()
			{
				foreach (Form form in Application.OpenForms)
					yield return form;
			}

			/// <summary>
			/// Pre-order walk that yields each control's text before the text of its children, at
			/// any depth.
			/// </summary>
			private static IEnumerable<string> Labels(Control parent)
			{
				foreach (Control child in parent.Controls)
				{
					yield return child.Text;
					foreach (string text in Labels(child))
						yield return text;
				}
			}

			public void Dispose() { timer.Dispose(); }
		}

		[Fact]
		public void J26_FitSequenceStartNeedsAScenario()
		{
			FitSequence panel = new FitSequence();
			Form host = new Form();
			host.Controls.Add(panel);
			host.Show();
			using (DialogCloser dialogs = new DialogCloser())
			{
				// A fresh panel has no scenario selected, so the click must report that in a
				// dialog.
				UiTests.Field<Button>(panel, "buttonStart").PerformClick();
				Assert.Contains(dialogs.Texts, t => t.Contains("No fit scenario selected!"));
			}
			host.Close();
		}

		[Fact]
		public void J24_ReferencePropertiesDialogEditsTheReference()
		{
			DoasFitReferenceInfo info = new DoasFitReferenceInfo();
			info.ObjectKey = "O3";
			FitReferenceProperties dialog = new FitReferenceProperties();
			dialog.LinkTargets = new string[] { "NO2", "O3" };
			dialog.ReferenceInfo = info;
			dialog.Show();
			FitReferenceParameterProperties coefficient = UiTests.Field<FitReferenceParameterProperties>(dialog, "fitReferenceParameterPropertiesCoeff");
			FitReferenceParameterProperties shift = UiTests.Field<FitReferenceParameterProperties>(dialog, "fitReferenceParameterPropertiesShift");
			FitReferenceParameterProperties squeeze = UiTests.Field<FitReferenceParameterProperties>(dialog, "fitReferenceParameterPropertiesSqueeze");
			UiTests.Field<RadioButton>(coefficient, "radioButtonFixed").Checked = true;
			coefficient.FixedValue = 0.5;
			UiTests.Field<RadioButton>(shift, "radioButtonLimit").Checked = true;
			UiTests.Field<CheckBox>(shift, "checkBoxCoeffLimitHard").Checked = true;
			shift.LowValue = -0.2;
			shift.HighValue = 0.3;
			// The expected link target is NO2, the entry in LinkTargets other than the reference's
			// own key, O3.
			UiTests.Field<RadioButton>(squeeze, "radioButtonLink").Checked = true;

			// Cancel leaves the reference as it was
			dialog.Close();
			Assert.Equal(DoasFitReferenceInfo.CoefficientMode.Normal, info.GetCoefficientMode(DoasFitReferenceInfo.Coefficients.Coefficient));

			// The shift's low limit of -0.2 is entered, but only its mode and its high limit of
			// 0.3 are checked.
			UiTests.Field<Button>(dialog, "buttonOK").PerformClick();
			Assert.Equal(DoasFitReferenceInfo.CoefficientMode.Fixed, info.GetCoefficientMode(DoasFitReferenceInfo.Coefficients.Coefficient));
			Assert.Equal(0.5, info.GetCoefficientFixed(DoasFitReferenceInfo.Coefficients.Coefficient));
			Assert.Equal(DoasFitReferenceInfo.CoefficientMode.LimitHard, info.GetCoefficientMode(DoasFitReferenceInfo.Coefficients.Shift));
			Assert.Equal(0.3, info.GetCoefficientHighLimit(DoasFitReferenceInfo.Coefficients.Shift));
			Assert.Equal(DoasFitReferenceInfo.CoefficientMode.Linked, info.GetCoefficientMode(DoasFitReferenceInfo.Coefficients.Squeeze));
			Assert.Equal("NO2", info.GetCoefficientLink(DoasFitReferenceInfo.Coefficients.Squeeze));
		}

		/// <summary>
		/// Shows the assistant, moves to page 1 and adds each pair of values as channel then
		/// wavelength. An odd count of values throws IndexOutOfRangeException on the last pair.
		/// Wavelengths are typed in the current culture's number format.
		/// </summary>
		private static CalibrationAssistant Wizard(out WizardControl wizard, params double[] pairs)
		{
			CalibrationAssistant assistant = new CalibrationAssistant();
			assistant.Show();
			wizard = UiTests.Field<WizardControl>(assistant, "wizardControl");
			wizard.SelectedIndex = 1;
			for (int i = 0; i < pairs.Length; i += 2)
			{
				UiTests.Field<NumericUpDown>(assistant, "numericUpDownChannel").Value = (decimal)pairs[i];
				UiTests.Field<ComboBox>(assistant, "comboBoxWavelength").Text = pairs[i + 1].ToString();
				UiTests.Field<Button>(assistant, "buttonAddData").PerformClick();
			}
			return assistant;
		}

		[Fact]
		public void J37_CalibrationAssistantFitsThePolynomial()
		{
			WizardControl wizard;
			// wavelength = 300 + 0.1 channel + 0.001 channel^2
			CalibrationAssistant assistant = Wizard(out wizard, 10, 301.10, 20, 302.40, 30, 303.90, 40, 305.60);
			UiTests.Field<NumericUpDown>(assistant, "numericUpDownPolyOrder").Value = 2;
			wizard.SelectedIndex = 2;
			// the result page charts the polynomial in a new spectrum: as shipped it ends at the licence error
			Exception error = Record.Exception(() => wizard.SelectedIndex = 3);
			Assert.IsType<LicenseException>(error.GetBaseException());
			// The fitted polynomial is already in its field when the result page fails, so its
			// coefficients are checked to 6, 8 and 10 decimals.
			PolynomialFunction polynomial = UiTests.Field<PolynomialFunction>(assistant, "pfCalib");
			Assert.Equal(300.0, polynomial.GetCoefficient(0), 6);
			Assert.Equal(0.1, polynomial.GetCoefficient(1), 8);
			Assert.Equal(0.001, polynomial.GetCoefficient(2), 10);
			assistant.Close();

			CalibrationAssistant tooFew = Wizard(out wizard, 0, 300.00, 10, 301.10);
			using (DialogCloser dialogs = new DialogCloser())
			{
				wizard.SelectedIndex = 2;
				// With only two points the move to page 2 is refused: the wizard stays on page 1
				// and a dialog appears.
				Assert.Equal(1, wizard.SelectedIndex);
				Assert.NotEmpty(dialogs.Texts);
			}
			tooFew.Close();

			// a channel edited to text in the list is refused, so the fit never reads it
			CalibrationAssistant edited = Wizard(out wizard, 10, 301.10, 20, 302.40, 30, 303.90);
			// OnAfterLabelEdit is protected, so it is invoked by reflection to act as the user
			// renaming item 1 to text that is not a number.
			LabelEditEventArgs edit = new LabelEditEventArgs(1, "abc");
			using (new DialogCloser())
				typeof(ListView).GetMethod("OnAfterLabelEdit", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(UiTests.Field<ListView>(edited, "listViewChannel"), new object[] { edit });
			Assert.True(edit.CancelEdit);
			edited.Close();
		}
	}
}
