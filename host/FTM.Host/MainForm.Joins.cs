using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.UI.Common.FamilyNode;
using FTM.UI.Common.HistoryTreeListView;
using FTM.Shared;
using FTM.Shared.Services;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>
	/// The history list service of the open tree, registered while the tree is open, and the
	/// person node of the tree view in Other views. The node is WPF: where WPF can't run, the
	/// failure is reported in the status line.
	/// </summary>
	public partial class MainForm
	{
		private void AddJoinJobs(ToolStripMenuItem jobs)
		{
			RootWorkItem.EventTopics["FtmDatabaseOpened"].AddSubscription(this, nameof(OnHistoryTreeOpened), RootWorkItem, ThreadOption.Publisher);
			RootWorkItem.EventTopics["FtmDatabaseClosing"].AddSubscription(this, nameof(OnHistoryTreeClosing), RootWorkItem, ThreadOption.Publisher);
			ToolStripMenuItem views = jobs.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "&Other views");
			AddJob(views, "Person node (H1)", ShowPersonNode);
		}

		/// <summary>The history of the tree's visited records, built on the tree's data service.</summary>
		private void OnHistoryTreeOpened(object sender, EventArgs e)
		{
			RootWorkItem.Services.AddNew<HistoryListManager, IHistoryListService>();
		}

		private void OnHistoryTreeClosing(object sender, EventArgs e)
		{
			(RootWorkItem.Services.Get<IHistoryListService>() as IDisposable)?.Dispose();
			RootWorkItem.Services.Remove<IHistoryListService>();
		}

		/// <summary>
		/// The selected person's node, as the tree view builds it, in a window of its own; the node's
		/// commands (click, double click, right click, hints, family, sticky notes) in the status line.
		/// </summary>
		private void ShowPersonNode()
		{
			IPerson person = RootWorkItem.State["SelectedPerson"] as IPerson;
			if (person == null)
				return;
			FamilyNodeViewModel viewModel = new FamilyNodeViewModel(person, RootWorkItem.Services.Get<FTM.Connectivity.IConnectionManager>()?.ConnectionState == FTM.Connectivity.ConnectionState.Connected,
				RootWorkItem.Services.Get<IHintService>(), true, PersonID.None, new List<IColorGroupInfo>());
			System.Windows.Window window = new System.Windows.Window
			{
				Title = person.ToString(),
				SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
				Content = new FamilyNodeView(120, 200) { DataContext = viewModel }
			};
			foreach (System.Windows.Input.RoutedUICommand command in new[] { EventCommands.NodeClicked, EventCommands.NodeRightClicked, EventCommands.NodeDoubleClicked,
				EventCommands.ViewFamilyClicked, EventCommands.HintLeafClicked, EventCommands.FamilySearchHintLeafClicked, EventCommands.FindmypastHintLeafClicked,
				EventCommands.FenberaLinkClicked, EventCommands.StickyNoteClicked })
				window.CommandBindings.Add(new System.Windows.Input.CommandBinding(command, (s, e) => ReportStatus(command.Name + ": " + ((e.Parameter as FamilyNodeViewModel)?.Person ?? e.Parameter))));
			window.Show();
		}
	}
}
