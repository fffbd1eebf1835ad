/*
 * Maps the library's view command names to start-workspace values and hooks each command, so that
 * running it writes its value to the open database's settings (plus the people sub-workspace for
 * the two people sub-views); with no database open, nothing is written.
 */
using System.Collections.Generic;
using FTM.Data.NextDB;
using FTM.UI.Common;

namespace FTM.Host
{
	/// <summary>
	/// The host's part in the start workspace: each workspace view that runs is kept in the open
	/// tree's settings, where WorkspaceSwitcher reads the last used one (DefaultWS.LastUsedWS).
	/// </summary>
	public partial class MainForm
	{
		/// <summary>
		/// Several names share one value: all three people commands store PeopleWS, so only the
		/// sub-workspace setting tells the family view from the person view.
		/// </summary>
		private static readonly Dictionary<string, DefaultWS> VisitedWorkspaces = new Dictionary<string, DefaultWS>
		{
			{ "Plan_View", DefaultWS.PlanWS }, { "People_View", DefaultWS.PeopleWS }, { "People_ViewFamily", DefaultWS.PeopleWS },
			{ "People_ViewPerson", DefaultWS.PeopleWS }, { "Places_View", DefaultWS.PlacesWS }, { "Media_View", DefaultWS.MediaWS },
			{ "Sources_View", DefaultWS.SourcesWS }, { "Publish_View", DefaultWS.PublishWS }, { "Research_View", DefaultWS.WebSearchWS },
			{ "TreeSharing_View", DefaultWS.ConnectWS }
		};

		private void AddVisitedWorkspaces()
		{
			foreach (KeyValuePair<string, DefaultWS> view in VisitedWorkspaces)
			{
				string name = view.Key;
				DefaultWS workspace = view.Value;
				RootWorkItem.Commands[name].ExecuteAction += (s, e) =>
				{
					IFtmDatabaseNext database = RootWorkItem.Services.Get<IFtmDatabaseNext>();
					if (database == null)
						return;
					database.DbSettingsManager.LastVisitedWS = (int)workspace;
					// Only the family and person commands set the sub-workspace; People_View
					// leaves the stored one as it was.
					if (name == "People_ViewFamily")
						database.DbSettingsManager.LastUsedPeopleSubWorkspace = ((int)DefaultPeopleWS.FamilyWS).ToString();
					else if (name == "People_ViewPerson")
						database.DbSettingsManager.LastUsedPeopleSubWorkspace = ((int)DefaultPeopleWS.PersonWS).ToString();
				};
			}
		}
	}
}
