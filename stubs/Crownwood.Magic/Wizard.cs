// Stand-in for the wizard part of the Crownwood "Magic" library, which no registry serves: only
// what the program calls. A WizardControl shows one WizardPage at a time under a title bar, with
// Back / Next / Finish / Cancel buttons; Finish and Cancel close the dialog with OK / Cancel.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Controls
{
	public class WizardPage : Panel
	{
		public string CaptionTitle { get; set; }
		public string SubTitle { get; set; }
		public string Title { get; set; }
		public bool FullPage { get; set; }
		public bool Selected { get; set; }
	}

	public class WizardPageCollection : CollectionBase
	{
		private readonly WizardControl owner;

		internal WizardPageCollection(WizardControl owner)
		{
			this.owner = owner;
		}

		public WizardPage this[int index]
		{
			get { return (WizardPage)List[index]; }
		}

		public void AddRange(WizardPage[] pages)
		{
			foreach (WizardPage page in pages)
				List.Add(page);
			owner.PagesAdded();
		}

		public int IndexOf(WizardPage page)
		{
			return List.IndexOf(page);
		}
	}

	public class WizardControl : UserControl
	{
		public enum Status { Default, Yes, No }

		public delegate void WizardPageHandler(WizardPage wp, WizardControl wc);

		public event WizardPageHandler WizardPageEnter;
		public event WizardPageHandler WizardPageLeave;

		private readonly WizardPageCollection pages;
		private readonly Label titleLabel = new Label();
		private readonly PictureBox picture = new PictureBox();
		private readonly Panel pageArea = new Panel();
		private readonly Button back = new Button(), next = new Button(), finish = new Button(), cancel = new Button();
		private Status showBack, showNext, showFinish, showCancel;
		private int selected = -1;

		public WizardControl()
		{
			pages = new WizardPageCollection(this);
			Panel header = new Panel();
			header.Dock = DockStyle.Top;
			header.Height = 56;
			picture.Dock = DockStyle.Right;
			picture.Width = 56;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			titleLabel.Dock = DockStyle.Fill;
			titleLabel.Font = new Font(Font, FontStyle.Bold);
			header.Controls.Add(titleLabel);
			header.Controls.Add(picture);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 36;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			cancel.Text = "Cancel";
			finish.Text = "Finish";
			next.Text = "Next >";
			back.Text = "< Back";
			buttons.Controls.AddRange(new Control[] { cancel, finish, next, back });
			back.Click += (s, e) => SelectedIndex = selected - 1;
			next.Click += (s, e) => SelectedIndex = selected + 1;
			finish.Click += (s, e) => Close(DialogResult.OK);
			cancel.Click += (s, e) => Close(DialogResult.Cancel);

			pageArea.Dock = DockStyle.Fill;
			Controls.Add(pageArea);
			Controls.Add(buttons);
			Controls.Add(header);
		}

		public WizardPageCollection WizardPages
		{
			get { return pages; }
		}

		public Image Picture
		{
			get { return picture.Image; }
			set { picture.Image = value; }
		}

		public string Title { get; set; }

		public Button NextButton
		{
			get { return next; }
		}

		public Status ShowBackButton { get { return showBack; } set { showBack = value; UpdateButtons(); } }
		public Status ShowNextButton { get { return showNext; } set { showNext = value; UpdateButtons(); } }
		public Status ShowFinishButton { get { return showFinish; } set { showFinish = value; UpdateButtons(); } }
		public Status ShowCancelButton { get { return showCancel; } set { showCancel = value; UpdateButtons(); } }

		/// <summary>
		/// Moving to another page shows it, then raises WizardPageLeave for the page left and
		/// WizardPageEnter for the new one (unless a Leave handler moved on again).
		/// </summary>
		public int SelectedIndex
		{
			get { return selected; }
			set
			{
				if (value < 0 || value >= pages.Count || value == selected)
					return;
				WizardPage left = selected >= 0 ? pages[selected] : null;
				Show(value);
				if (left != null && WizardPageLeave != null)
					WizardPageLeave(left, this);
				if (selected == value && WizardPageEnter != null)
					WizardPageEnter(pages[value], this);
			}
		}

		internal void PagesAdded()
		{
			if (selected < 0 && pages.Count > 0)
				Show(0);
		}

		private void Show(int index)
		{
			if (selected >= 0)
				pages[selected].Selected = false;
			selected = index;
			WizardPage page = pages[index];
			page.Selected = true;
			page.Dock = DockStyle.Fill;
			pageArea.Controls.Clear();
			pageArea.Controls.Add(page);
			titleLabel.Text = (page.CaptionTitle ?? Title) + Environment.NewLine + page.SubTitle;
			next.Enabled = true;
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			bool last = selected == pages.Count - 1;
			back.Visible = Shown(showBack, selected > 0);
			next.Visible = Shown(showNext, !last);
			finish.Visible = Shown(showFinish, last);
			cancel.Visible = Shown(showCancel, true);
		}

		private static bool Shown(Status status, bool byDefault)
		{
			return status == Status.Yes || (status == Status.Default && byDefault);
		}

		private void Close(DialogResult result)
		{
			Form form = FindForm();
			if (form != null)
			{
				form.DialogResult = result;
				form.Close();
			}
		}
	}
}

namespace Crownwood.Magic.Forms
{
	using Crownwood.Magic.Controls;

	public class WizardDialog : Form
	{
		protected WizardControl wizardControl = new WizardControl();

		public WizardDialog()
		{
			wizardControl.Dock = DockStyle.Fill;
			Controls.Add(wizardControl);
		}
	}
}
