using FTM.Shared.Controls.WPFTools.DragDrop;
using FTM.UI.Common.PeopleCollection;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.Data.DF;

namespace FTM.UI.Common
{
  /// <summary>
  /// Interaction logic for DynamicFilterItemsUserControl.xaml
  /// </summary>
  public partial class DynamicFilterItemsUserControl : UserControl
  {
    #region Public delegates

    /// <summary>
    /// Delegate to allow pop up a filterin/out dlg
    /// </summary>
    /// <param name="isFilterIn"></param>
    /// <param name="json"></param>
    /// <param name="sql"></param>
    /// <returns></returns>
    public delegate bool ShowFilterInOutDlgDelegate(bool isFilterIn, object json, out object sql);

    #endregion

    #region Public properties

    /// <summary>
    /// The DataContext property type should be FilterItem for dynamic filter items.
    /// </summary>
    public new FilterItem DataContext
    {
      get
      {
        return base.DataContext as FilterItem;
      }
      set => base.DataContext = value;
    }

    /// <summary>
    /// Data manager
    /// </summary>
    public IDataService DataManager
    {
      set { _dataManager = value; }
    }

    #endregion

    #region Private variable declaration

    /// <summary>
    /// Delegate to use this control to update filtered person list
    /// </summary>
    private readonly System.Action<List<int>> _updateFilteredPersonList;

    /// <summary>
    /// Delegate, using to show the filter dialog box
    /// </summary>
    private readonly ShowFilterInOutDlgDelegate _showFilterInOutDlgDelegate;

    /// <summary>
    /// Local field for data manager
    /// </summary>
    private IDataService _dataManager;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor that initializes a new instance of the <see cref="DynamicFilterItemsUserControl"/> class.
    /// </summary>
    public DynamicFilterItemsUserControl(System.Action<List<int>> updateFilteredPersonList,
      ShowFilterInOutDlgDelegate showFilterInOutDlgDelegate)
    {
      this.InitializeComponent();
      // Subscribed so the list box height follows the control's size.
      this.SizeChanged += DynamicFilterItemsUserControl_SizeChanged;

      _updateFilteredPersonList = updateFilteredPersonList;
      _showFilterInOutDlgDelegate = showFilterInOutDlgDelegate;

    }

    /// <summary>
    /// Event handler of size changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DynamicFilterItemsUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // The height is only recalculated on resize, so expanding or collapsing alone does not
      // change it.
      filtersListBox.Height = Expander.IsExpanded ? e.NewSize.Height - 25 : 0;
    }

    #endregion

    #region Command methods

    /// <summary>
    /// Remove active item(s) from item list.
    /// </summary>
    /// <param name="sender">sender received</param>
    /// <param name="e">event argument received</param>
    private void ExecuteDeleteFilter(object sender, ExecutedRoutedEventArgs e)
    {
      // The parameter is cast directly, so a non-null parameter of another type throws
      // InvalidCastException. After deletion the callback gets null rather than an id list.
      DataContext?.ExecuteDeleteFilter((DynamicFilterItemVM)e.Parameter);

      // update the person list
      _updateFilteredPersonList?.Invoke(null);
      e.Handled = true;
    }

    /// <summary>
    /// Can delete validation
    /// </summary>
    private void CanExecuteDeleteFilter(object sender, CanExecuteRoutedEventArgs e)
    {
      // Same direct cast as in delete; no context means the command is disabled.
      e.CanExecute = DataContext?.CanExecuteDeleteFilter((DynamicFilterItemVM)e.Parameter) ?? false;
      e.Handled = true;
    }

    /// <summary>
    /// Show editor for the selected item
    /// </summary>
    /// <param name="sender">sender received</param>
    /// <param name="e">event argument received</param>
    private void ExecuteEditFilter(object sender, ExecutedRoutedEventArgs e)
    {
      // Parameters that are not filter items are ignored but still marked handled.
      if (e.Parameter is DynamicFilterItemVM item)
      {
        var json = item.Json;
        // The dialog delegate is called without a null check, so editing needs a control built
        // with one.
        if (_showFilterInOutDlgDelegate(item.IsInclude, json, out object sql))
        {
          // Json and Sql change and the list refreshes only when the dialog returns true; a
          // cancelled edit leaves the item untouched.
          item.Json = json;
          item.Sql = sql;
          _updateFilteredPersonList?.Invoke(null);
        }
      }
      e.Handled = true;
    }

    /// <summary>
    /// Can edit validation
    /// </summary>
    private void CanExecuteEditFilter(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = DataContext?.CanExecuteEditFilter((DynamicFilterItemVM)e.Parameter) ?? false;
      e.Handled = true;
    }

    /// <summary>
    /// Execute retrieve filters
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExecuteRetrieveFilters(object sender, ExecutedRoutedEventArgs e)
    {
      // execute retrieve filters and get the person id list
      var personIdList = DataContext?.ExecuteRetrieveFilters(_dataManager);
      // A null or empty result leaves the current filtered person list as it is.
      if (personIdList?.Count > 0)
      {
        _updateFilteredPersonList?.Invoke(personIdList);
      }

      e.Handled = true;
    }

    /// <summary>
    /// Check if can execute retrieve filter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CanExecuteRetrieveFilters(object sender, CanExecuteRoutedEventArgs e)
    {
      // A missing or disposed data manager disables retrieval before the filter item is asked.
      if(_dataManager?.IsDisposed ?? true)
      {
        e.CanExecute = false;
        e.Handled = true;
        return;
      }

      // check if data context can execute retrieve filters
      e.CanExecute = DataContext?.CanExecuteRetrieveFilters(_dataManager) ?? false;
      e.Handled = true;
    }

    #endregion Command methods

    #region Event handlers

    /// <summary>
    /// Event handler for the 'DropToSameList' event to provide
    /// re-ordering of items in list
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FiltersListBox_DropToSameList(object sender, DropToSameListEventArgs e)
    {
      // Drops onto the same position are ignored, avoiding a needless refresh.
      if (e.FromIndex != e.ToIndex &&
        e.OriginalSource is DynamicFilterItemVM filterItem)
      {
        // After the move the person list is refreshed with null, as after edit and delete.
        DataContext?.MoveFilterItems(e.FromIndex, e.ToIndex, e.OriginalSource as DynamicFilterItemVM);

        // update the person list
        _updateFilteredPersonList?.Invoke(null);
      }

    }

    #endregion
  }
}
