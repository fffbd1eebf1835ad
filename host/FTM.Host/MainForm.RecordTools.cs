using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>The tree tools Link media, Change fact data, Merge duplicate facts and File statistics on the Jobs menu, each started the way the full program starts it.</summary>
	public partial class MainForm
	{
		/// <summary>Change fact data, in MainForm.ChangeFactData.cs.</summary>
		partial void AddChangeFactDataJob(ToolStripMenuItem jobs);

		private void AddRecordToolJobs(ToolStripMenuItem jobs)
		{
			AddChangeFactDataJob(jobs);
			AddJob(jobs, "Link media (C9)", () =>
			{
				// The tree's first media item, linked to a person by default; the rest of the program links it on MediaLinkMedia.
				var link = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<MediaLinkToPersonPlaceDialogController>>();
				link.State["SelectedMedia"] = RootWorkItem.Services.Get<IDataService>().Media.Take(1).ToList();
				link.State["MediaLinkToPerson"] = true;
				EventHandler linkMedia = (s, e) =>
				{
					var media = (IList<IMedia>)link.State["SelectedMedia"];
					var owners = link.State["SelectedMediaContainer"] is IMediaContainer owner ? new List<IMediaContainer> { owner } : (IList<IMediaContainer>)link.State["SelectedMediaContainerList"];
					foreach (IMediaContainer o in owners)
						foreach (IMedia m in media)
							((MediaCollection)o.Media).Link(m);
					ReportStatus("Linked " + string.Join(", ", media.Select(m => System.IO.Path.GetFileName(m.Filename))) + " to " + string.Join(", ", owners));
				};
				RootWorkItem.Commands["MediaLinkMedia"].ExecuteAction += linkMedia;
				try
				{
					link.Run();
				}
				finally
				{
					RootWorkItem.Commands["MediaLinkMedia"].ExecuteAction -= linkMedia;
					link.Terminate();
				}
			});
			AddJob(jobs, "Merge duplicate facts (C11)", () =>
			{
				// The selected person's facts of the first type they have more than once (else their birth).
				IPerson person = (IPerson)RootWorkItem.State["SelectedPerson"];
				MergeDuplicateFacts merge = RootWorkItem.Items.AddNew<MergeDuplicateFacts>();
				merge.Presenter.FactContainer = person;
				merge.Presenter.FactType = person.Facts.GetAll().GroupBy(f => f.Type.ID).Where(g => g.Count() > 1).Select(g => g.First().Type).FirstOrDefault()
					?? RootWorkItem.Services.Get<IDataService>().FactTypes.Get(FactTypeID.Birth);
				try
				{
					if (merge.ShowDialog(this) == DialogResult.OK)
						ReportStatus("Merged: " + string.Join("; ", person.Facts.FindAll(merge.Presenter.FactType.ID).Select(f => f.ToString())));
				}
				finally
				{
					RootWorkItem.Items.Remove(merge);
					merge.Dispose();
				}
			});
			AddJob(jobs, "File statistics (C13)", () =>
			{
				FileStatisticsDialog statistics = RootWorkItem.Items.AddNew<FileStatisticsDialog>();
				try
				{
					statistics.FileStatInit(RootWorkItem.Services.Get<IDataService>().FileName);
					statistics.ShowDialog(this);
					// A person's button goes to that person.
					if (statistics.NavToPerson && statistics.NavPerson != null)
						RootWorkItem.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(statistics.NavPerson, false)), RootWorkItem, PublicationScope.Global);
				}
				finally
				{
					RootWorkItem.Items.Remove(statistics);
					statistics.Dispose();
				}
			});
		}
	}
}
