/*
 * Button control whose routed command fetches a filtered list of person ids through its bound
 * filter item and the data service, then passes a non-empty result to a callback given to the
 * constructor. The command is disabled while the data service is unset or disposed, so DataManager
 * must be assigned before the button becomes usable.
 */
using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FTM.UI.Common
{
    /// <summary>
    /// Interaction logic for RetrieveFilterButtonControl.xaml
    /// </summary>
    public partial class RetrieveFilterButtonControl : UserControl
    {
        public delegate bool ShowFilterInOutDlgDelegate(bool isFilterIn, object json, out object sql);

        private Action<List<int>> _updateFilteredPersonList;
        private ShowFilterInOutDlgDelegate _showFilterInOutDlgDelegate;
        private IDataService _dataManager;

        /// <summary>
        /// Hides the base DataContext with a typed view; it reads as null when the base context is
        /// of another type.
        /// </summary>
        public PeopleCollection.FilterItem DataContext
        {
            get { return base.DataContext as PeopleCollection.FilterItem; }
            set { base.DataContext = value; }
        }

        public IDataService DataManager { set { _dataManager = value; } }

        private void ExecuteRetrieveFilters(object sender, ExecutedRoutedEventArgs e)
        {
            var pplList = DataContext?.ExecuteRetrieveFilters(_dataManager);
            // A null or empty result skips the callback, so the callback only ever receives at
            // least one id.
            if ((pplList?.Count ?? 0) > 0)
            {
                _updateFilteredPersonList?.Invoke(pplList);
            }
            e.Handled = true;
        }

        private void CanExecuteRetrieveFilters(object sender, CanExecuteRoutedEventArgs e)
        {
            // A missing data service counts as disposed, through the ?? true.
            if (_dataManager?.IsDisposed ?? true)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }

            // Without a filter item the command stays disabled.
            e.CanExecute = DataContext?.CanExecuteRetrieveFilters(_dataManager) ?? false;
            e.Handled = true;
        }

        public RetrieveFilterButtonControl(Action<List<int>> updateFilteredPersonList, ShowFilterInOutDlgDelegate showFilterInOutDlgDelegate)
        {
            InitializeComponent();
            _updateFilteredPersonList = updateFilteredPersonList;
            _showFilterInOutDlgDelegate = showFilterInOutDlgDelegate;
        }
    }
}
