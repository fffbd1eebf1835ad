using System;
using System.Drawing;
using System.IO;
using FTM.Connectivity;
using FTM.Data;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using Sync.SMK;

namespace FTM.Host
{
	/// <summary>
	/// The host's main window: it creates the root work item, registers the services the library
	/// asks for, gives it the workspaces it names, loads the module and runs each job from a menu.
	/// </summary>
	public partial class MainForm : Form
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
			AddMessages();
			AddVisitedWorkspaces();
			// The cloud and its sign-in: the local stand-in (accounts under ~/.ftm/cloud), its errors
			// shown in the program's message boxes; the connection state follows the machine's network.
			LocalCloudSyncService cloud = new LocalCloudSyncService();
			global::Sync.SMK.Utils.ExceptionToUserMessageAdapter.MessageBoxService = RootWorkItem.Services.Get<FTM.Shared.Services.IFTMMessageBoxService>();
			RootWorkItem.Services.Add<ICloudSyncService>(cloud);
			RootWorkItem.Services.Add<ICloudSyncManagementService>(cloud);
			RootWorkItem.Services.Add<IConnectionManager>(new ConnectionManager());
			AddSharing();

			// The workspaces the library shows its views in, by the names it uses (the zones are
			// FTM.UI.Common.Constants.ZoneNames).
			DeckWorkspace mainWorkspace = AddDeck("MainWorkspace", this, DockStyle.Fill);
			RootWorkItem.Workspaces.Add(new WindowWorkspace(this), "ModalWindows");
			// The people zones sit in the collection view's workspaces: the index at the left, the
			// mini-navigator and the buttons above, the fact list and tabs in the middle.
			CollectionView peopleWorkspace = RootWorkItem.SmartParts.AddNew<PeopleCollectionView>();
			AddDeck("zoneCenter", peopleWorkspace.deckWorkspaceLeft, DockStyle.Fill);
			AddDeck("zoneMiniNav", peopleWorkspace.deckWorkspaceTopCenter, DockStyle.Fill);
			AddDeck("zoneButtons", peopleWorkspace.deckWorkspaceTopRight, DockStyle.Fill);
			AddZone(new TabWorkspace(), "zoneBottom", peopleWorkspace.deckWorkspaceCenter, DockStyle.Fill, 0);
			AddDeck("zoneBottomRight", peopleWorkspace.deckWorkspaceCenterBottom, DockStyle.Fill);
			AddDeck("zoneTopRight", peopleWorkspace.deckWorkspaceRight, DockStyle.Fill);
			mainWorkspace.Show(peopleWorkspace);
			People = new PeopleWorkspace(RootWorkItem, ReportStatus);

			StatusStrip statusStrip = new StatusStrip();
			statusStrip.Items.Add(_status);
			Controls.Add(statusStrip);
			Controls.Add(_menu);
			MainMenuStrip = _menu;

			_module = RootWorkItem.Items.AddNew<FTM.UI.Common.Module>();
			_module.Load();
			RootWorkItem.Run();
			RootWorkItem.Activate();

			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			_menu.Items.Add(file);
			AddJob(file, "&Open...", () =>
			{
				using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Trees (*.ftm)|*.ftm|All files (*.*)|*.*", CheckFileExists = false })
				{
					if (dialog.ShowDialog(this) == DialogResult.OK)
						OpenTree(dialog.FileName);
				}
			});
			AddJob(file, "&Close", CloseTree);

			ToolStripMenuItem jobs = new ToolStripMenuItem("&Jobs");
			_menu.Items.Add(jobs);
			AddJob(jobs, "Edit categories (A1)", () =>
			{
				// The command reads and answers in the active work item's state (the people workspace's
				// while a tree is open); the media workspace fires it for the media categories, so Media is their kind for this run alone.
				WorkItem active = ((WorkItemActivationService)RootWorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
				object categoryType = active.State["CategoryType"];
				active.State["CategoryType"] = categoryType ?? "Media";
				RootWorkItem.Commands["CategoyEditCategories"].Execute();
				active.State["CategoryType"] = categoryType;
				ReportStatus("Categories: " + string.Join(", ", (active.State["SelectedCategories"] as System.Collections.Generic.IList<string>) ?? new string[0]));
			});
			AddMessageJobs(jobs);
			AddTreeVaultJobs(jobs);
			AddJob(jobs, "Hover card (D12)", OfSelectedPerson(() => People.ShowHoverCard(PointToScreen(new Point(ClientSize.Width / 2, ClientSize.Height / 2)))));
			AddPanelJobs(jobs);
			AddOtherViewJobs(jobs);
			AddJoinJobs(jobs);
			AddDataJobs(jobs);
			AddTreeToolJobs(jobs);
			AddEntryToolJobs(jobs);
			AddRecordToolJobs(jobs);
			AddFindRestoreExportJobs(jobs);
			AddSharingJobs(jobs);
			AddPeopleJobs(jobs);
			ReportStatus("Ready");
		}

		public WorkItem RootWorkItem { get; }

		/// <summary>The panels around the people index, open while a tree is.</summary>
		public PeopleWorkspace People { get; }

		/// <summary>The sample tree of data/, written to the user's folder on first use.</summary>
		public static string SampleTreePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FTM.Host", "Sample.ftm"); }
		}

		/// <summary>
		/// Opens a tree (the sample tree when no path is given; a new tree when the file doesn't
		/// exist), registers it as the data service, selects its home person and tells the library.
		/// </summary>
		public void OpenTree(string path)
		{
			CloseTree();
			DataManager tree;
			if (path == null && !File.Exists(SampleTreePath))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(SampleTreePath));
				tree = DataManager.CreateSample(SampleTreePath);
			}
			else
			{
				tree = new DataManager(path ?? SampleTreePath);
			}
			RootWorkItem.Services.Add<IDataService>(tree);
			FTM.Shared.FileUtils.FtmTreeDataFilePath = tree.FileName;
			if (!tree.HomePerson.IsValid && tree.People.Count > 0)
				tree.HomePerson = tree.People.Find(p => true).ID;
			RootWorkItem.State["SelectedPerson"] = tree.People.Get(tree.HomePerson);
			RootWorkItem.EventTopics["FtmDatabaseOpened"].Fire(this, EventArgs.Empty, RootWorkItem, PublicationScope.Global);
			// The people workspace shows a person; an empty tree has none to show.
			if (RootWorkItem.State["SelectedPerson"] != null)
				People.Open();
			Text = Path.GetFileNameWithoutExtension(tree.FileName) + " - Family tree";
			ReportStatus("Opened " + tree.FileName);
			OnTreeOpened(tree);
		}

		/// <summary>Tells the library the tree is closing, then unregisters and closes it.</summary>
		public void CloseTree()
		{
			IDataService tree = RootWorkItem.Services.Get<IDataService>();
			if (tree == null)
				return;
			RootWorkItem.EventTopics["FtmDatabaseClosing"].Fire(this, EventArgs.Empty, RootWorkItem, PublicationScope.Global);
			People.Close();
			RootWorkItem.State["SelectedPerson"] = null;
			RootWorkItem.State["PersonMru"] = null;
			RootWorkItem.Services.Remove<IDataService>();
			FTM.Shared.FileUtils.FtmTreeDataFilePath = null;
			RootWorkItem.Services.Remove<FTM.Data.NextDB.IFtmDatabaseNext>();
			(tree as IDisposable)?.Dispose();
			Text = "Family tree";
		}

		public string StatusText
		{
			get { return _status.Text.Replace("&&", "&"); }
		}

		private DeckWorkspace AddDeck(string name, Control parent, DockStyle dock, int extent = 0)
		{
			return AddZone(new DeckWorkspace(), name, parent, dock, extent);
		}

		private T AddZone<T>(T zone, string name, Control parent, DockStyle dock, int extent) where T : Control, IWorkspace
		{
			zone.Name = name;
			zone.Dock = dock;
			if (dock == DockStyle.Top || dock == DockStyle.Bottom)
				zone.Height = extent;
			else if (dock != DockStyle.Fill)
				zone.Width = extent;
			parent.Controls.Add(zone);
			zone.SendToBack();
			RootWorkItem.Workspaces.Add(zone, name);
			return zone;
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

		/// <summary>A job on the selected person; where there is none (an empty tree), the status line says so.</summary>
		private Action OfSelectedPerson(Action job)
		{
			return () =>
			{
				if (RootWorkItem.State["SelectedPerson"] == null)
					ReportStatus("No person is selected");
				else
					job();
			};
		}

		/// <summary>Shows the text as given: an '&amp;' is no mnemonic here.</summary>
		public void ReportStatus(string text)
		{
			_status.Text = text.Replace("&", "&&");
		}

		public void ReportFailure(Exception ex)
		{
			ReportStatus("Failed: " + (ex.InnerException ?? ex).Message);
			Console.Error.WriteLine(ex);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			CloseTree();
			foreach (System.Configuration.ApplicationSettingsBase settings in _module.Settings)
				settings.Save();
			FTM.Shared.Settings.Default.Save();
			RootWorkItem.Terminate();
			base.OnFormClosed(e);
		}
	}
}
