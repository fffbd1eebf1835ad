using FTM.UI.Common.GestureMode;
using FTM.UI.Common.UI;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using FamilyInfo = MyFamily.Shared.FamilyInfo;
using FTM.Data.DB;
using FTM.Data.DB.Utils;
using FTM.Randomizer;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Dispatcher;
using FTM.Shared.Helpers;
using FTM.Shared.Synchronization;
using FTM.Shared.Utils;
using FTM.UI.Common.ColorCoding;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.PeopleCollection.Storage;
using FTM.UI.Common.PeopleCollection.ViewModels;
using FTM.UI.Common.PeopleCollection.Views;
using FTM.UI.Common.Properties;
using FTM.UI.Common.Services;
using FTMWorkspace.Plugins.Common;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using MyFamily.Shared.DB;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.UI;
using MyFamily.Shared.Utils;
using FTM.Data.DB.SQLite2;
using PersonInfo = FTM.UI.Common.PeopleCollection.PersonInfo;
using FTM.Data.DB.SQLite.FilterManager;
using FTM.Data.DB.SQLite.FilterManager.Filter;
using FTM.UI.Common.PeopleFilterDialogWPF.Views;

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
        List<int> ShowPeopleFilterDialog(List<int> sourceFilter, PeopleCollectionListView.ChangedFilterItem filter,
            out bool cancelled, bool forceSetSaveButton = false);

        WorkItem WorkItem { get; }

        FilterItem Filter { get; set; }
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
