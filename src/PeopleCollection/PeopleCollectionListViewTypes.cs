using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection
{
    /// <summary>
    /// Interface definition for filter support in WorkspaceViewModel
    /// </summary>
    public interface IPeopleFilterSupport
    {
        /// <summary>
        /// Returns cancelled as an out value; filter is passed by reference so a new or edited
        /// filter replaces the caller's one.
        /// </summary>
        bool FilterPersonList(bool createNewFilter, ref FilterItem filter, bool setFilterInIndex, out bool cancelled,
            bool forceSetSaveButton = false);

        /// <summary>
        /// Returns the ids of the people that pass the filter, starting from sourceFilter.
        /// </summary>
        List<int> ShowPeopleFilterDialog(List<int> sourceFilter, Views.PeopleCollectionListView.ChangedFilterItem filter,
            out bool cancelled, bool forceSetSaveButton = false);

        WorkItem WorkItem { get; }

        FilterItem Filter { get; set; }

        /// <summary>The saved list the index is refined by, if any.</summary>
        FilterItem Refine { get; set; }
    }

    /// <summary>
    /// Operations the people list view exposes to its view models.
    /// </summary>
    public interface IPeopleCollectionListView
    {
        /// <summary>
        /// With related persons given, the refresh can limit itself to them; null refreshes
        /// everything.
        /// </summary>
        void Refresh(IEnumerable<PersonID> relatedPersons = null);

        Task RefreshColorCodingAsync();

        void Invalidate(bool resetColWidths = false);

        void Wait(bool wait);

        void SelectIndex(int idx);

        void ReceiveFocus();

        void UpdatePersonMru();

        void ResetColumnWidths(bool resetNameWidth = true);

        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        void ClearPeopleIndexCache();

        /// <summary>
        /// Runs the action on the view's thread; the result tells whether it could be run.
        /// </summary>
        bool Invoke(Action action);

        /// <summary>
        /// Check before Invoke, since marshalling needs a created window handle.
        /// </summary>
        bool IsViewHandleExists { get; }
    }

    /// <summary>
    /// None is zero and is the default; the others follow in declaration order.
    /// </summary>
    public enum DisplayedIndexData
    {
        None = 0,
        Birth,
        Death,
        Marriage,
        Lifespan
    }

    /// <summary>
    /// FamilyName is zero and is the default sort.
    /// </summary>
    public enum PersonSortOrder
    {
        FamilyName = 0,
        GivenName,
        BirthDate,
        MarrDate,
        DeathDate,
        StickyNote
    }

    /// <summary>
    /// Type of Display used to Refresh <c>PersonIndexAsGridView</c>
    /// </summary>
    public enum PersonListDisplayType
    {
        /// <summary>
        /// All persons list filtered by tree's starting point
        /// </summary>
        Index = 0,
        /// <summary>
        /// Data is from bookmarked persons
        /// </summary>
        Bookmark,
        /// <summary>
        /// Data is reflecting person objects created in current session
        /// </summary>
        History
       ,
        /// <summary>
        /// People selected by the current filter.
        /// </summary>
        Filter
    }
}
