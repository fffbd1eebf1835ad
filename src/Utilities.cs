/*
 * Extension helpers over the composite-UI work item. They pick a person through a find-person
 * dialog, look up remote identifiers through the sync manager, and choose and open the start-up
 * workspace. They also test whether a TextBlock's text is too wide. GetDefaultWorkspace resolves a
 * DefaultWS value from settings and the open database, and TrySwitchWorkspaceTo runs the matching
 * view commands.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Manager;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;

#pragma warning disable 1591

namespace FTM.UI.Common
{
    public static class WorkItemExtensions
    {
        public static PersonID FindPerson(this WorkItem wi, IPerson selectedPerson, string title = null, List<PersonID> excludeList = null)
        {
            // The dialog is created as a child of the currently active work item, which is
            // activated again once Run returns.
            var activeWork = (wi.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;
            var testWorkItem = activeWork.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();

            if (title != null)
                testWorkItem.Controller.Title = title;

            testWorkItem.Controller.Person = selectedPerson;

            testWorkItem.Run();

            activeWork.Activate();

            // Falls back to the person passed in when the dialog leaves no person set, so
            // selectedPerson must not be null.
            return testWorkItem.Controller.Person?.ID ?? selectedPerson.ID;
        }

        public static PersonID GetPersonAmtId(this WorkItem wi, IPerson person)
        {
            PersonID amtId = PersonID.None;

            var syncService = wi.Services.Get<ISyncService>();

            // Lookups happen only when the sync service is a SyncManager; any other service, or
            // none, gives PersonID.None.
            if (syncService is SyncManager sm)
            {
            int maxTries = 2;
            // Up to two attempts are made. An exception retries, while a completed attempt,
            // including one that finds no synced tree, stops the loop. For example, a throw and
            // then a success returns the second result, while two throws return PersonID.None.
            for (int i = 0; i < maxTries; i++)
            {
                try
                {
                    var state = syncService.GetCurrentState();
                    // A TreeId of 0 is treated as no synced tree, so no lookup is made.
                    if (state != null && state.TreeId != 0)
                        amtId = (PersonID)sm.GetPersonAmtId((int)person.ID);
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
            }

            return amtId;
        }

        public static async Task<PersonID> GetPersonAmtIdAsync(this WorkItem wi, IPerson person)
        {
            PersonID rtn = PersonID.None;

            var syncService = wi.Services.Get<ISyncService>();

            if (syncService is SyncManager sm)
            {
                int maxTries = 2;
                for (int i = 0; i < maxTries; i++)
                {
                    try
                    {
                        var state = syncService.GetCurrentState();
                        if (state != null && state.TreeId != 0)
                        {
                            // The same retry rules apply as in GetPersonAmtId; an exception from
                            // the awaited lookup also triggers the retry.
                            var aCode = await sm.GetPersonAmtIdAsync((int)person.ID);
                            rtn = (PersonID)aCode;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
            }
            return rtn;
        }

        public static string GetTreeAmtId(this WorkItem wi)
        {
            var syncService = wi.Services.Get<ISyncService>();

            if (syncService != null)
            {
                var state = syncService.GetCurrentState();
                // Returns null when there is no sync service, no current state, or a TreeId of 0.
                if (state != null && state.TreeId != 0)
                    return state.TreeId.ToString();
            }

            return null;
        }
    }

    public static class WorkspaceSwitcher
    {
        public static DefaultWS GetDefaultWorkspace(WorkItem workItem)
        {
            var ftm = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>();

            // A setting of 0, or no open database, falls back to Plan before the setting is cast.
            if (Settings.Default.DefaultWS == 0)
                return DefaultWS.PlanWS;
            if (ftm == null)
                return DefaultWS.PlanWS;

            var defaultWorkspace = (DefaultWS)Settings.Default.DefaultWS;

            // LastUsedWS is replaced by the workspace last visited as stored in the open database.
            if (defaultWorkspace == DefaultWS.LastUsedWS)
                defaultWorkspace = (DefaultWS)ftm.DbSettingsManager.LastVisitedWS;

            return defaultWorkspace;
        }

        public static bool TrySwitchWorkspaceTo(DefaultWS defaultWorkspace, WorkItem workItem)
        {
            switch (defaultWorkspace)
            {
                case DefaultWS.PlanWS:
                    workItem.Commands["Plan_View"].Execute();
                    return true;
                case DefaultWS.PeopleWS:
                {
                    var ftm = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>();
                    if (ftm == null)
                    {
                        // if no DB is open for some reason, plan is the default workspace
                        workItem.Commands["Plan_View"].Execute();
                        return true;
                    }
                    // An unparsable stored sub-workspace falls back to the family view. A parsed
                    // value matching neither family nor person returns false without running any
                    // command.
                    if (!int.TryParse(ftm.DbSettingsManager.LastUsedPeopleSubWorkspace, out int lastUsedSubWorkspace))
                        lastUsedSubWorkspace = (int) DefaultPeopleWS.FamilyWS;
                    switch ((DefaultPeopleWS) lastUsedSubWorkspace)
                    {
                        // The family view needs the People workspace opened first, then its family
                        // sub-view.
                        case DefaultPeopleWS.FamilyWS:
                            workItem.Commands["People_View"].Execute();
                            workItem.Commands["People_ViewFamily"].Execute();
                            return true;
                        case DefaultPeopleWS.PersonWS:
                            workItem.Commands["People_ViewPerson"].Execute();
                            return true;
                        default: return false;
                    }
                }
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
                {
                    var ftm = workItem.RootWorkItem.Services.Get<IFtmDatabaseNext>();
                    if (ftm == null)
                    {
                        // if no DB is open for some reason, plan is the default workspace
                        workItem.Commands["Plan_View"].Execute();
                        return true;
                    }
                    workItem.Commands["TreeSharing_View"].Execute();
                    return true;
                }
                // Any other value, including LastUsedWS passed in directly, opens the People view
                // but reports false.
                default:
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

    public static class WpfHelper
    {
        public static bool IsTextTrimmed(this TextBlock textBlock, string text)
        {
            Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            FormattedText formattedText = new FormattedText(text, System.Threading.Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);
            // Available width is the smaller of two values: the block's width minus its horizontal
            // margins, and its parent's width (unlimited if the parent is not a FrameworkElement).
            // For example, width 120, margins 5 and 5 and parent 100 give 100, so text measuring
            // 105 counts as trimmed.
            var availableSize = Math.Min(textBlock.ActualWidth - textBlock.Margin.Left - textBlock.Margin.Right, (textBlock.Parent as FrameworkElement)?.ActualWidth ?? double.MaxValue);
            return formattedText.Width > availableSize;
        }
    }
}
