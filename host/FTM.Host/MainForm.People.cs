using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Common.PeopleCollection;
using FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView;
using Hints;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>
	/// The people index, its saved lists and the people filter, and deleting the people the
	/// filter picks, run the way the full program runs them. The index pane and the filter
	/// host WPF parts: where WPF can't run, the failure is reported in the status line.
	/// </summary>
	public partial class MainForm
	{
		private void AddPeopleJobs(ToolStripMenuItem jobs)
		{
			// The remote hint services the index's hint column asks: a stand-in that finds none.
			RootWorkItem.Services.Add<IHintService>(new NoHintService());
			ToolStripMenuItem people = new ToolStripMenuItem("&People");
			jobs.DropDownItems.Add(people);
			AddJob(people, "People index (D1, D2)", OfSelectedPerson(() =>
			{
				// The index pane in the people workspace's left zone; its presenter works on the open tree.
				PeopleCollectionListView index = People.WorkItem.SmartParts.AddNew<PeopleCollectionListView>();
				RootWorkItem.Workspaces["zoneCenter"].Show(index, new SmartPartInfo { Title = "Index" });
				ReportStatus("People index shown");
			}));
			AddJob(people, "People filter (D3)...", OfSelectedPerson(() =>
			{
				// The index's Filter button: a new list, filtered in the dialog and applied to the index.
				PeopleCollectionListViewPresenter presenter = People.WorkItem.Items.AddNew<PeopleCollectionListViewPresenter>();
				FilterItem filter = new ChangedFilterItem("Untitled", new List<int>(), 0);
				bool found = presenter.FilterPersonList(true, ref filter, false, out bool cancelled);
				ReportStatus(cancelled ? "People filter cancelled" : "People filter: " + (found ? filter.FilteredList.Count : 0) + " people");
			}));
			AddJob(people, "People filter, WPF (D4)...", () =>
			{
				// The WPF dialog built as its model, view model and view; Apply saves the filter.
				var model = new FTM.UI.Common.PeopleFilterDialogWPF.Models.PeopleFilterModel(RootWorkItem.Services.Get<IDataService>());
				var dialog = new FTM.UI.Common.PeopleFilterDialogWPF.Views.PeopleFilterDialog(new FTM.UI.Common.PeopleFilterDialogWPF.ViewModels.PeopleFilterViewModel(model));
				ReportStatus(dialog.ShowDialog() == true ? "People filter saved" : "People filter closed");
			});
			AddJob(people, "Delete selected people (C12)...", () =>
			{
				IDataService tree = RootWorkItem.Services.Get<IDataService>();
				IPerson selected = (IPerson)RootWorkItem.State["SelectedPerson"];
				using (DeleteSelectedPersonsDialog dialog = new DeleteSelectedPersonsDialog(tree, RootWorkItem, selected == null ? null : new List<IPerson> { selected }))
				{
					if (dialog.ShowDialog(this) != DialogResult.OK || dialog.SelectedPersons() == null || dialog.SelectedPersons().Count == 0)
						return;
					DeletePeople(dialog.SelectedPersons().ToList());
				}
			});
		}

		/// <summary>
		/// Deletes the people as the progress dialog does it. The home person deleted, the tree's
		/// first person is its home, as on opening; a selected person who is gone gives way to the
		/// home person.
		/// </summary>
		public void DeletePeople(List<IPerson> persons)
		{
			DataManager tree = (DataManager)RootWorkItem.Services.Get<IDataService>();
			IPerson selected = (IPerson)RootWorkItem.State["SelectedPerson"];
			int deleted;
			using (DeleteSelectedPersonsProgressDialog progress = new DeleteSelectedPersonsProgressDialog(persons, tree, tree.People.Get(tree.HomePerson), null, null))
			{
				progress.ShowDialog(this);
				deleted = progress.DeletedPersonsDatum.Count;
				if (progress.HomePersonDeleted)
					tree.HomePerson = tree.People.Find(p => true)?.ID ?? PersonID.None;
			}
			if (selected != null && tree.People.Get(selected.ID) == null)
				RootWorkItem.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(tree.People.Get(tree.HomePerson), false)), RootWorkItem, PublicationScope.Global);
			ReportStatus("Deleted " + deleted + " people");
		}
	}
}
