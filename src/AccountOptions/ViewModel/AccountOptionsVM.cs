/*
 * Drives a tabbed account options dialog. It builds the General, Contact, Security and Payment
 * tabs in that order, activates a tab when it is selected, and on OK saves every tab in sequence.
 * One cancellation source is shared by the save loop and the Cancel command. IsEnabledView both
 * disables the view and gates the OK command while saving. The Security tab is handed a callback
 * that sets NeedToReloadData on each ContactTabItem.
 */
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.ViewModel;
using Sync.SMK;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace FTM.UI.Common.AccountOptions.ViewModel
{
    public class AccountOptionsVM : ViewModelBase, IAccountOptions
    {
        private int _tabIndex;

        private RelayCommand<Window> _okCommand;

        private CancellationTokenSource _cancellationToken;

        private RelayCommand _helpCommand;

        private RelayCommand<Window> _cancelCommand;

        private bool _isEnabledView = true;

        public AccountOptionsVM(ICloudSyncService cloudSyncService, IMessageBoxService messageBoxService, string userEmail)
        {
            CloudSyncService = cloudSyncService;
            Tabs = new List<BaseTabItem>();
            var generalTab = new GeneralTabItem(this);
            var contactTab = new ContactTabItem(this);
            Tabs.Add(generalTab);
            Tabs.Add(contactTab);
            Tabs.Add(new SecurityTabItem(this, CloudSyncService, messageBoxService, new System.Action(NotifyDataReload), userEmail));
            Tabs.Add(new PaymentTabItem(this));
        }

        public List<BaseTabItem> Tabs { get; }

        public int TabIndex
        {
            get => _tabIndex;
            set
            {
                _tabIndex = value;

                // Activation runs only for an index below the tab count; a larger index just
                // records the value.
                if (_tabIndex < Tabs.Count)
                    Tabs[_tabIndex].Activated();

                RaisePropertyChanged("TabIndex");
            }
        }

        public bool IsEnabledView
        {
            get => _isEnabledView;
            set
            {
                _isEnabledView = value;
                RaisePropertyChanged("IsEnabledView");
                // OK's CanExecute reads this flag, so the command is re-queried whenever it
                // changes.
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand<Window> OkCommand => _okCommand ?? (_okCommand = new RelayCommand<Window>(OkExecute, OkCanExecute));

        private bool OkCanExecute(Window w)
        {
            return IsEnabledView;
        }

        /// <summary>
        /// Tabs are saved one after another, each awaited before the next. An exception from one
        /// tab therefore stops the remaining tabs from saving.
        /// </summary>
        private async void OkExecute(Window window)
        {
            IsEnabledView = false;
            OkCommand.RaiseCanExecuteChanged();

            _cancellationToken = new CancellationTokenSource();

            try
            {
                foreach (var item in Tabs)
                {
                    await item.Save(_cancellationToken.Token);
                }
            }
            catch (System.OperationCanceledException)
            {
                // nothing to do
            }
            catch (System.Exception ex)
            {
                // Any other error re-enables the view and leaves the dialog open, so OK can be
                // pressed again.
                IsEnabledView = true;
                MessageBox.Show(window, ex.Message);
                return;
            }

            // The dialog closes with a true result even when a save was cancelled.
            IsEnabledView = false;
            window.DialogResult = true;
        }

        public RelayCommand HelpCommand => _helpCommand ?? (_helpCommand = new RelayCommand(HelpExecute));

        public ICloudSyncService CloudSyncService { get; }

        private void HelpExecute()
        {
            // nothing to do for now
        }

        public RelayCommand<Window> CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand<Window>(CancelExecute));

        /// <summary>
        /// Cancels the pending save token and each tab's own async work before closing the dialog
        /// with a false result.
        /// </summary>
        private void CancelExecute(Window window)
        {
            CancelAllTokens();
            window.DialogResult = false;
        }

        /// <summary>
        /// The null check covers the case where OK was never pressed and no token exists yet.
        /// </summary>
        public void CancelAllTokens()
        {
            _cancellationToken?.Cancel();
            foreach (var item in Tabs)
            {
                item.CancelAsyncOperations();
            }
        }

        /// <summary>
        /// Passed to the Security tab. It only raises a flag on each Contact tab and loads nothing
        /// itself.
        /// </summary>
        private void NotifyDataReload()
        {
            foreach (var item in Tabs.OfType<ContactTabItem>())
            {
                item.NeedToReloadData = true;
            }
        }
    }
}
