// Stand-in for the docking part of the Crownwood "Magic" library, which no registry serves: only
// what the program calls. A DockingManager keeps its contents as the tabs of one panel docked at
// the bottom of its form, behind a splitter; showing a content selects its tab.
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
	public class DockingManager
	{
		private readonly TabControl tabs = new TabControl();
		private readonly ContentCollection contents;

		public DockingManager(Control host)
		{
			contents = new ContentCollection(this);
			tabs.Dock = DockStyle.Bottom;
			tabs.Height = 260;
			Splitter splitter = new Splitter();
			splitter.Dock = DockStyle.Bottom;
			host.Controls.Add(splitter);
			host.Controls.Add(tabs);
		}

		public ContentCollection Contents
		{
			get { return contents; }
		}

		public void ShowContent(Content content)
		{
			content.Page.Visible = true;
			tabs.SelectedTab = content.Page;
		}

		internal TabPage AddPage(Control control, string title)
		{
			TabPage page = new TabPage(title);
			control.Dock = DockStyle.Fill;
			page.Controls.Add(control);
			tabs.TabPages.Add(page);
			return page;
		}
	}

	public class ContentCollection
	{
		private readonly DockingManager manager;

		internal ContentCollection(DockingManager manager)
		{
			this.manager = manager;
		}

		public Content Add(Control control, string title)
		{
			return new Content(manager, control, manager.AddPage(control, title));
		}
	}

	public class Content
	{
		private readonly DockingManager manager;
		private readonly Control control;
		internal readonly TabPage Page;

		internal Content(DockingManager manager, Control control, TabPage page)
		{
			this.manager = manager;
			this.control = control;
			Page = page;
		}

		public DockingManager DockingManager
		{
			get { return manager; }
		}

		public Control Control
		{
			get { return control; }
		}

		public void BringToFront()
		{
			manager.ShowContent(this);
		}
	}
}
