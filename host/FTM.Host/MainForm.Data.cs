using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common.ChangeLogControl;
using FTM.UI.Common.RelationshipEditNatureDialog;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>
	/// The tree's own jobs: the open tree's commands registered for the library, the change log panel
	/// and Manage relationships, as the full program opens them. Both are WPF: where WPF
	/// can't run, the failure is reported in the status line. The panel's view model is kept as an
	/// object and used in methods of its own, so that this form loads where WPF doesn't.
	/// </summary>
	public partial class MainForm
	{
		private object _changeLog;

		private void AddDataJobs(ToolStripMenuItem jobs)
		{
			RootWorkItem.EventTopics["FtmDatabaseOpened"].AddSubscription(this, nameof(OnDataTreeOpened), RootWorkItem, ThreadOption.Publisher);
			RootWorkItem.EventTopics["FtmDatabaseClosing"].AddSubscription(this, nameof(OnDataTreeClosing), RootWorkItem, ThreadOption.Publisher);
			// Printing the change log is the report module's: the host reports it.
			RootWorkItem.EventTopics["Publish_ChangeLog"].AddSubscription(this, nameof(OnPublishChangeLog), RootWorkItem, ThreadOption.Publisher);
			AddJob(jobs, "Change log (E1)", ShowChangeLog);
			AddJob(jobs, "Manage relationships (H2)", ManageRelationships);
		}

		/// <summary>The library asks for the open tree's commands (the change log follows them).</summary>
		private void OnDataTreeOpened(object sender, EventArgs e)
		{
			DataManager tree = RootWorkItem.Services.Get<IDataService>() as DataManager;
			if (tree == null)
				return;
			RootWorkItem.Services.Add<CommandManager>(tree.CommandManager);
			if (_changeLog != null)
				OpenChangeLog(tree);
		}

		private void OnDataTreeClosing(object sender, EventArgs e)
		{
			if (_changeLog != null)
				CloseChangeLog();
			RootWorkItem.Services.Remove<CommandManager>();
		}

		private void OnPublishChangeLog(object sender, EventArgs<Tuple<IEnumerable<HistoryEntryEx>, PublishChangeLogReportType>> e)
		{
			ReportStatus("Change log report (" + e.Data.Item2 + "): " + e.Data.Item1.Count() + " changes");
		}

		/// <summary>The change log panel in a window of its own, following the open tree until it is closed.</summary>
		private void ShowChangeLog()
		{
			ChangeLogViewModel viewModel = new ChangeLogViewModel(RootWorkItem);
			viewModel.RevealRecord += (s, e) => ReportStatus("Go to " + e.Owner + " " + (e.ItemId?.ToString() ?? "(no longer in the tree)"));
			Form window = new Form { Text = "Change log", Size = new Size(520, 600) };
			window.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new ChangeLog { DataContext = viewModel } });
			window.FormClosed += (s, e) =>
			{
				viewModel.OnDatabaseClosed();
				_changeLog = null;
			};
			_changeLog = viewModel;
			DataManager tree = RootWorkItem.Services.Get<IDataService>() as DataManager;
			if (tree != null)
				OpenChangeLog(tree);
			window.Show(this);
		}

		private void OpenChangeLog(DataManager tree) => ((ChangeLogViewModel)_changeLog).OnDatabaseOpened(tree, tree.CommandManager);

		private void CloseChangeLog() => ((ChangeLogViewModel)_changeLog).OnDatabaseClosed();

		/// <summary>Manage relationships over the open tree; what Apply changed is reported.</summary>
		private void ManageRelationships()
		{
			using (RelationshipEditNatureViewModel viewModel = new RelationshipEditNatureViewModel((DataManager)RootWorkItem.Services.Get<IDataService>()))
			{
				RelationshipEditNatureWindow window = new RelationshipEditNatureWindow { DataContext = viewModel };
				viewModel.ClosingRequest += (s, e) => window.Close();
				viewModel.RelationsChanged += () => ReportStatus("Relationships changed: " + viewModel.CurrentRelationType + " to " + viewModel.ApplyingRelationship?.Title);
				window.Closing += (s, e) => viewModel.WindowClosingCmd.Execute(null);
				window.ShowDialog(this);
			}
		}
	}
}
