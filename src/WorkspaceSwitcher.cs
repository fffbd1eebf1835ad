/*
 * Picks the workspace to show at startup from application settings and opens it by running the
 * matching view command on the work item. GetDefaultWorkspace resolves the setting,
 * TrySwitchWorkspaceTo maps a workspace to one or two commands, and TrySwitchWorkspace chains the
 * two. Workspaces that depend on the database fall back to the Plan view when no IFtmDatabaseNext
 * service is registered.
 */
using Microsoft.Practices.CompositeUI;
using FTM.Data.NextDB;
using FTM.Shared;
 
namespace FTM.UI.Common
{
    public static class WorkspaceSwitcher
    {
        /// <summary>
        /// Returns default workspace from Application Settings. Also will read LastUsedWS, if it is configured
        /// </summary>
        public static DefaultWS GetDefaultWorkspace(WorkItem workItem)
        {
            var database = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>();
            // A setting of 0 or a missing database service both give the Plan workspace.
            if (Settings.Default.DefaultWS == 0 || database == null)
            {
                return DefaultWS.PlanWS;
            }
            else
            {
                var ws = (DefaultWS)Settings.Default.DefaultWS;
                if (ws == DefaultWS.LastUsedWS)
                {
                    // LastUsedWS is resolved one step to the stored last-used value, which is cast
                    // without checking that it names a defined member.
                    ws = (DefaultWS)Settings.Default.LastUsedWS;
                }

                return ws;
            }
        }

        /// <summary>
        /// Tries to switch workspace to the passed in default workspace. 
        /// Returns false, if it fails to switch.
        /// </summary>
        public static bool TrySwitchWorkspaceTo(DefaultWS defaultWorkspace, WorkItem workItem)
        {
            // The result is false only for a People sub-workspace other than 0 or 1, and for
            // values with no case, including LastUsedWS itself.
            switch (defaultWorkspace)
            {
                case DefaultWS.PlanWS:
                    workItem.Commands["Plan_View"].Execute();
                    return true;
                case DefaultWS.PeopleWS:
                    var database = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>();
                    if (database == null)
                    {
                            workItem.Commands["Plan_View"].Execute();
                            return true;
                    }

                    int subWs;
                    // An empty or non-numeric stored value counts as 0, the family view, which
                    // runs People_View and then People_ViewFamily.
                    if (!int.TryParse(database.DbSettingsManager.LastUsedPeopleSubWorkspace, out subWs) || subWs == 0)
                    {
                        workItem.Commands["People_View"].Execute();
                        workItem.Commands["People_ViewFamily"].Execute();
                        return true;
                    }
                    else if (subWs == 1)
                    {
                        workItem.Commands["People_ViewPerson"].Execute();
                        return true;
                    }
                    // Example: a stored "2" parses but matches neither branch, so no command runs
                    // and false is returned.
                    return false;
                case DefaultWS.PlacesWS:
                    workItem.Commands["Places_View"].Execute();
                        return true;
                case DefaultWS.MediaWS:
                    workItem.Commands["Media_View"].Execute();
                        return true;
                case DefaultWS.SourcesWS:
                    workItem.Commands["Sources_View"].Execute();
                        return true;
                case DefaultWS.PublishWS:
                    workItem.Commands["Publish_View"].Execute();
                    return true;
                case DefaultWS.WebSearchWS:
                    workItem.Commands["Research_View"].Execute();
                    return true;
                case DefaultWS.ConnectWS:
                    // Decided by the same database service check as the other cases.
                    var hasCloudSync = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>() != null;
                    if (hasCloudSync)
                    {
                        workItem.Commands["TreeSharing_View"].Execute();
                        return true;
                    }
                    workItem.Commands["Plan_View"].Execute();
                    return true;
                default:
                    // Values without a case still open the People view but report failure.
                    workItem.Commands["People_View"].Execute();
                    return false;
            }
        }
        public static bool TrySwitchWorkspace(WorkItem workItem)
        {
            var defaultWorkspace = GetDefaultWorkspace(workItem);

            return TrySwitchWorkspaceTo(defaultWorkspace, workItem);
        }

    }
}
