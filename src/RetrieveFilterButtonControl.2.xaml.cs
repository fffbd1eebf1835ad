using FTM.UI.Common.PeopleCollection;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace FTM.UI.Common
{
  /// <summary>
  /// Interaction logic for RetrieveFilterButtonControl.xaml
  /// </summary>
  public partial class RetrieveFilterButtonControl : UserControl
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
    /// The DataContext property type should be FilterItem for retrieve button.
    /// </summary>
    public new FilterItem DataContext
    {
      get
      {
        // Any data context that is not a FilterItem reads as null, and the command handlers then
        // report nothing to execute.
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

    #region Command methods

    /// <summary>
    /// Execute retrieve filters
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExecuteRetrieveFilters(object sender, ExecutedRoutedEventArgs e)
    {
      // execute retrieve filters and get the person id list
      var personIdList = DataContext?.ExecuteRetrieveFilters(_dataManager);
      // A null or empty result leaves the current filtered person list as it is; only a non-empty
      // id list is passed on.
      if (personIdList?.Count > 0)
      {
        _updateFilteredPersonList?.Invoke(personIdList);
      }

      // Marking the command handled stops it routing further up to other bindings.
      e.Handled = true;
    }

    /// <summary>
    /// Check if can execute retrieve filter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CanExecuteRetrieveFilters(object sender, CanExecuteRoutedEventArgs e)
    {
      // A missing or disposed data manager disables the command before the filter item is asked.
      if (_dataManager?.IsDisposed ?? true)
      {
        e.CanExecute = false;
        e.Handled = true;
        return;
      }

      // check if data context can execute retrieve filters
      e.CanExecute = DataContext?.CanExecuteRetrieveFilters(_dataManager) ?? false;
      // Handled is set on both paths, so an enclosing binding never overrides this answer.
      e.Handled = true;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor that initializes a new instance of the <see cref="RetrieveFilterButtonControl"/> class.
    /// </summary>
    public RetrieveFilterButtonControl(System.Action<List<int>> updateFilteredPersonList,
      ShowFilterInOutDlgDelegate showFilterInOutDlgDelegate)
    {
      this.InitializeComponent();

      _updateFilteredPersonList = updateFilteredPersonList;
      _showFilterInOutDlgDelegate = showFilterInOutDlgDelegate;

    }

    #endregion
  }
}
