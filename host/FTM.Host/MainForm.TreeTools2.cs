using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>The tree tools C9, C10, C11 and C13 on the Jobs menu, each started the way the full program starts it.</summary>
	public partial class MainForm
	{
		private void AddTreeTools2Jobs(ToolStripMenuItem jobs)
		{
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
