using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.Host
{
	/// <summary>
	/// The host's main window: it creates the root work item, registers the services the library
	/// asks for, gives it the workspaces it names, loads the module and runs each job from a menu.
	/// </summary>
	public class MainForm : Form
	{
		private readonly ToolStripStatusLabel _status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
		private readonly MenuStrip _menu = new MenuStrip();
		private readonly FTM.UI.Common.Module _module;

		public MainForm()
		{
			Text = "Family tree";
			ClientSize = new Size(1000, 700);

			RootWorkItem = new WorkItem();
			RootWorkItem.Services.AddNew<WorkItemActivationService, IWorkItemActivationService>();

			// The workspaces the library shows its views in, by the names it uses (the zones are
			// FTM.UI.Common.Constants.ZoneNames).
			DeckWorkspace mainWorkspace = AddDeck("MainWorkspace", this, DockStyle.Fill);
			RootWorkItem.Workspaces.Add(new WindowWorkspace(this), "ModalWindows");
			Panel peopleWorkspace = new Panel();
			AddDeck("zoneButtons", peopleWorkspace, DockStyle.Top, 40);
			AddDeck("zoneMiniNav", peopleWorkspace, DockStyle.Top, 160);
			AddDeck("zoneBottom", peopleWorkspace, DockStyle.Bottom, 200);
			AddDeck("zoneTopRight", peopleWorkspace, DockStyle.Right, 300);
			AddDeck("zoneBottomRight", peopleWorkspace, DockStyle.Right, 300);
			AddDeck("zoneCenter", peopleWorkspace, DockStyle.Fill);
			mainWorkspace.Show(peopleWorkspace);

			StatusStrip statusStrip = new StatusStrip();
			statusStrip.Items.Add(_status);
			Controls.Add(statusStrip);
			Controls.Add(_menu);
			MainMenuStrip = _menu;

			_module = RootWorkItem.Items.AddNew<FTM.UI.Common.Module>();
			_module.Load();
			RootWorkItem.Run();
			RootWorkItem.Activate();

			ToolStripMenuItem jobs = new ToolStripMenuItem("&Jobs");
			_menu.Items.Add(jobs);
			AddJob(jobs, "Edit categories (A1)", () =>
			{
				RootWorkItem.Commands["CategoyEditCategories"].Execute();
				ReportStatus("Categories: " + string.Join(", ", (RootWorkItem.State["SelectedCategories"] as System.Collections.Generic.IList<string>) ?? new string[0]));
			});
			ReportStatus("Ready");
		}

		public WorkItem RootWorkItem { get; }

		public string StatusText
		{
			get { return _status.Text; }
		}

		private DeckWorkspace AddDeck(string name, Control parent, DockStyle dock, int extent = 0)
		{
			DeckWorkspace deck = new DeckWorkspace { Name = name, Dock = dock };
			if (dock == DockStyle.Top || dock == DockStyle.Bottom)
				deck.Height = extent;
			else if (dock != DockStyle.Fill)
				deck.Width = extent;
			parent.Controls.Add(deck);
			deck.SendToBack();
			RootWorkItem.Workspaces.Add(deck, name);
			return deck;
		}

		/// <summary>A menu item that runs a job; a job that fails is reported in the status line.</summary>
		private void AddJob(ToolStripMenuItem menu, string text, Action job)
		{
			menu.DropDownItems.Add(text, null, (s, e) =>
			{
				try
				{
					job();
				}
				catch (Exception ex)
				{
					ReportFailure(ex);
				}
			});
		}

		public void ReportStatus(string text)
		{
			_status.Text = text;
		}

		public void ReportFailure(Exception ex)
		{
			ReportStatus("Failed: " + (ex.InnerException ?? ex).Message);
			Console.Error.WriteLine(ex);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			foreach (System.Configuration.ApplicationSettingsBase settings in _module.Settings)
				settings.Save();
			RootWorkItem.Terminate();
			base.OnFormClosed(e);
		}
	}
}
