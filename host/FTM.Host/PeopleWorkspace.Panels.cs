using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FTM.Shared.Services;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Sync.SMK;
using CommandNames = FTM.UI.Common.Constants.CommandNames;
using ZoneNames = FTM.UI.Common.Constants.ZoneNames;

namespace FTM.Host
{
	/// <summary>
	/// The people toolbar above the index: add a relative, delete, colour coding, print and
	/// share. Its colour coding popup is WPF: where WPF can't load, the toolbar can't either, and
	/// the failure is reported in the status line.
	/// </summary>
	public partial class PeopleWorkspace
	{
		/// <summary>Commands the toolbar runs for the rest of the program; the host reports each.</summary>
		private static readonly string[] ToolbarCommands =
		{
			CommandNames.AddFather, CommandNames.AddMother, CommandNames.AddSpouse, CommandNames.AddChild,
			CommandNames.AddUnreleatedPerson, "DeletePerson"
		};

		/// <summary>The reports the toolbar's print, share and export menus ask the rest of the program for; the host reports each.</summary>
		private static readonly string[] ToolbarReports =
		{
			"Publish_PedigreeChart", "Publish_DescendantChart", "Publish_FamilyGroupSheet", "Publish_FamilyViewReport",
			"Publish_IndividualReportReport", "Publish_OutlineDescendantReport", "Publish_OutlineAncestorReport",
			"Publish_PhotoAlbumReport", "Publish_RelationshipReport", "Publish_TimelineReport", "Publish_Share_PedigreeChart",
			"Publish_Share_FamilyGroupSheet", "Publish_Share_FamilyViewReport", "Publish_Share_IndividualReport",
			"Publish_Share_OutlineDescendantReport", "Publish_Share_OutlineAncestorReport", "Publish_Share_PhotoAlbumReport",
			"Publish_Share_RelationshipReport", "Publish_ShareTimelineReport"
		};

		public PeopleButtonPanel Toolbar { get; private set; }

		private void AddToolbarCommands()
		{
			// No upload to the web runs here (the toolbar's share menu asks).
			_root.Services.Add<ISyncService>(new UploadSyncService());
			foreach (string name in ToolbarCommands)
				_root.Commands[name].ExecuteAction += (s, e) => _report("Command " + name + " for " + _root.State["SelectedPerson"]);
			foreach (string topic in ToolbarReports)
				_root.EventTopics[topic].AddSubscription(new ReportRequest(topic, this), nameof(ReportRequest.OnRequested), _root, ThreadOption.UserInterface);
		}

		/// <summary>A report topic the host answers by telling it in the status line.</summary>
		private sealed class ReportRequest
		{
			private readonly string _topic;
			private readonly PeopleWorkspace _people;

			public ReportRequest(string topic, PeopleWorkspace people)
			{
				_topic = topic;
				_people = people;
			}

			public void OnRequested(object sender, EventArgs e)
			{
				_people._report("Report " + _topic + " for " + _people._root.State["SelectedPerson"]);
			}
		}

		public void OpenToolbar()
		{
			try
			{
				ShowToolbar();
			}
			catch (Exception ex)
			{
				_report("Failed: people toolbar: " + (ex.InnerException ?? ex).Message);
			}
		}

		/// <summary>Apart, so that a toolbar type that can't load fails here and not in Open.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowToolbar()
		{
			Toolbar = WorkItem.SmartParts.AddNew<PeopleButtonPanel>();
			IWorkspace workspace = _root.Workspaces[ZoneNames.ZoneButtons];
			workspace.Show(Toolbar);
			_shown.Add(new System.Collections.Generic.KeyValuePair<IWorkspace, Control>(workspace, Toolbar));
		}
	}
}
