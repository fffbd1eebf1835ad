using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common;
using FTM.UI.Common.PeopleCollection;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>
	/// The people workspace: a work item holding the panels around the index pane, built in their
	/// zones when a tree opens and closed with it. It follows the selected person.
	/// </summary>
	public partial class PeopleWorkspace
	{
		private readonly WorkItem _root;
		private readonly Action<string> _report;
		private readonly List<KeyValuePair<IWorkspace, Control>> _shown = new List<KeyValuePair<IWorkspace, Control>>();

		/// <summary>Commands the panels run for the rest of the program; the host reports each.</summary>
		private static readonly string[] ProgramCommands =
		{
			CommandNames.AddNewPicture, CommandNames.LinkToExistingPicture, CommandNames.AddOrLinkToExistingPicture,
			CommandNames.DoNotShowPicture, CommandNames.MediaViewDetails, CommandNames.MediaCropViewer
		};

		public PeopleWorkspace(WorkItem root, Action<string> report)
		{
			_root = root;
			_report = report;
			foreach (string name in ProgramCommands)
				root.Commands[name].ExecuteAction += (s, e) => _report("Command " + name + " for " + _root.State[StateNames.SelectedPerson]);
			AddToolbarCommands();
			// The person view shows the person its caller put in the state (Find and replace's Go
			// To), as selecting him does.
			root.Commands["People_ViewPerson"].ExecuteAction += (s, e) =>
			{
				if (WorkItem != null && _root.State[StateNames.SelectedPerson] is IPerson person)
					_root.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)), _root, PublicationScope.Global);
			};
		}

		public WorkItem WorkItem { get; private set; }
		public EventGrid Facts { get; private set; }
		public TaskTabView Tasks { get; private set; }
		public WebLinksTabView WebLinks { get; private set; }
		public ThumbnailView Photo { get; private set; }
		public PeopleMiniNavView MiniNav { get; private set; }

		public void Open()
		{
			WorkItem = _root.WorkItems.AddNew<WorkItem>("People");
			WorkItem.Items.Add(this);
			Facts = Show<EventGrid>("zoneBottom", "Facts");
			Facts.FactSelected += (s, e) => _report("Fact selected: " + e.Data.Type + " " + e.Data);
			ShowFacts((IPerson)_root.State[StateNames.SelectedPerson]);
			Tasks = Show<TaskTabView>("zoneBottom", "Tasks");
			Tasks.IsDetailed = true;
			WebLinks = Show<WebLinksTabView>("zoneBottom", "Web links");
			Photo = Show<ThumbnailView>("zoneTopRight", "Photo");
			OpenToolbar();
			_root.Workspaces["zoneBottom"].Activate(Facts);
			WorkItem.Activate();
			// The mini-navigator follows the selected person, as the index selects it.
			MiniNav = Show<PeopleMiniNavView>("zoneMiniNav", "Mini-navigator");
			_root.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create((IPerson)_root.State[StateNames.SelectedPerson], false)), _root, PublicationScope.Global);
		}

		public void Close()
		{
			if (WorkItem == null)
				return;
			foreach (var shown in _shown)
			{
				shown.Key.Close(shown.Value);
				shown.Value.Dispose();
			}
			_shown.Clear();
			WorkItem.Terminate();
			WorkItem = null;
		}

		/// <summary>
		/// The hover card of the selected person, as the pedigree shows it under the pointer: birth
		/// and death, the birth line, and the FamilySearch panel (its data is remote: here it tells
		/// there is no connection).
		/// </summary>
		public ToolStripDropDown ShowHoverCard(System.Drawing.Point location)
		{
			IPerson person = (IPerson)_root.State[StateNames.SelectedPerson];
			PedigreeHoverInfoControl info = new PedigreeHoverInfoControl();
			info.labelBirthDate.Text = FactText(person.Birth);
			info.labelDeathDate.Text = FactText(person.Death);
			FamilySearchHoverPanel familySearch = new FamilySearchHoverPanel { Person = person, Connected = false };
			familySearch.DisplayHeaderTextError(GlobalStrings.NoInternetConnection, null);
			familySearch.FamilySearchHoverHandle += () => _report("FamilySearch hints for " + person.Name);
			FlowLayoutPanel card = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			card.Controls.Add(info);
			card.Controls.Add(new StaticFactDatePlace(person.Birth) { Name = "birthLine" });
			card.Controls.Add(familySearch);
			ToolStripDropDown dropDown = new ToolStripDropDown();
			// The drop-down doesn't size the card it hosts: the card is sized beforehand, and keeps
			// its controls' own font (the drop-down gives its hosts its own, unless one is set).
			card.Size = card.PreferredSize;
			dropDown.Items.Add(new ToolStripControlHost(card) { Font = card.Font });
			dropDown.Closed += (s, e) => dropDown.Dispose();
			dropDown.Show(location);
			return dropDown;
		}

		private void ShowFacts(IPerson person)
		{
			Facts.FactContainer = person;
			Facts.InitEventGrid();
		}

		private static string FactText(IFact fact)
		{
			if (fact == null)
				return string.Empty;
			return (fact.Date + " " + fact.Place).Trim();
		}

		private T Show<T>(string zone, string title) where T : Control
		{
			T view = WorkItem.SmartParts.AddNew<T>();
			IWorkspace workspace = _root.Workspaces[zone];
			workspace.Show(view, new TabSmartPartInfo { Title = title });
			_shown.Add(new KeyValuePair<IWorkspace, Control>(workspace, view));
			return view;
		}

		/// <summary>
		/// A person selected anywhere becomes the selected person of every panel, the newest of the
		/// recent people (the one list, "PersonMru", that the index and the mini-navigator read) and
		/// a visit of the history list.
		/// </summary>
		[EventSubscription("PersonSelected", ThreadOption.UserInterface)]
		public void OnPersonSelected(object sender, EventArgs<Tuple<IPerson, bool>> e)
		{
			IPerson person = e?.Data?.Item1;
			if (person == null)
				return;
			_root.State["SelectedPerson"] = person;
			List<IPerson> mru = _root.State["PersonMru"] as List<IPerson> ?? new List<IPerson>();
			mru.RemoveAll(p => p.ID == person.ID);
			mru.Insert(0, person);
			if (mru.Count > PeopleCollectionListViewPresenter.MruSize)
				mru.RemoveAt(mru.Count - 1);
			_root.State["PersonMru"] = mru;
			_root.Services.Get<IHistoryListService>()?.AddHistoryEntry(new HistoryEntry(person.ID, person.Name.ToString(), string.Empty, HistoryEntryType.Person, DateTime.Now));
			ShowPerson(person);
		}

		/// <summary>A change made elsewhere (a merge, a replace) redraws the panels of the selected person.</summary>
		[EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
		public void OnGlobalRefresh(object sender, EventArgs e)
		{
			if (_root.State[StateNames.SelectedPerson] is IPerson person)
				ShowPerson(person);
		}

		private void ShowPerson(IPerson person)
		{
			ShowFacts(person);
			Tasks.DisplayTasks(person as ITaskContainer);
			WebLinks.DisplayLinks(person as IWebLinkContainer);
			Photo.UpdatePersonMedia(person.Photo);
		}

		[EventSubscription("Publish_TaskListReport", ThreadOption.UserInterface)]
		public void OnPublishTaskListReport(object sender, EventArgs<Tuple<IPerson, bool>> e)
		{
			_report("Task list report of " + e.Data.Item1.Name + (e.Data.Item2 ? ", with completed tasks" : ""));
		}
	}
}
