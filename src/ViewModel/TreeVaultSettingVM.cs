/*
 * Backs the TreeVault settings tab, showing cloud storage use and offering commands to manage the
 * account or change storage. Activation forwards to a nested TreeVaultSettingsAcountVM built on
 * the same service, then starts an asynchronous size refresh. When the reply arrives, the refresh
 * fills the space, progress and text properties. Until a refresh succeeds, these stay at the zeros
 * and empty text set by the constructor.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using MyFamily.Shared.LocationConfiguration;
using System;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;

namespace FTM.UI.Common.ViewModel
{
    /// <summary>
    /// Tree Vault Settings VM
    /// </summary>
    public class TreeVaultSettingVM : BaseTreeVaultVM
    {
        private string _storageUsedText;

        private double _availableSpace;

        private double _progressValue;

        private RelayCommand _manageCommand;

        private RelayCommand _changeStorageCommand;

        private readonly Action _manageHandler;

        private double _usedSpace;

        private double _totalSpace;
        private IConnectionManager _connectionManager;

        /// <summary>
        /// Tree Vault Settings VM constructor
        /// </summary>
        /// <param name="treeVaultService"></param>
        /// <param name="manageHandler"></param>
        public TreeVaultSettingVM(ITreeVaultService treeVaultService,
            Action manageHandler,
            IConnectionManager connectionManager) :
            base(treeVaultService)
        {
            _connectionManager = connectionManager;
            UsedSpace = 0d;
            TotalSpace = 0d;
            StorageUsedText = string.Empty;
            _manageHandler = manageHandler;
            // The nested account view model shares this service. CancelOperations and Activated
            // forward to it.
            AcountVM = new TreeVaultSettingsAcountVM(treeVaultService);
        }

        /// <summary>
        /// Used Space
        /// </summary>
        public double UsedSpace
        {
            get => _usedSpace;
            set
            {
                _usedSpace = value;
                RaisePropertyChanged("UsedSpace");
            }
        }

        /// <summary>
        /// Total space
        /// </summary>
        public double TotalSpace
        {
            get => _totalSpace;
            set
            {
                _totalSpace = value;
                RaisePropertyChanged("TotalSpace");
            }
        }

        /// <summary>
        /// Aviable space
        /// </summary>
        public double AvailableSpace
        {
            get => _availableSpace;
            set
            {
                _availableSpace = value;
                RaisePropertyChanged("AvailableSpace");
            }
        }
        /// <summary>
        /// Storage used text
        /// </summary>
        public string StorageUsedText
        {
            get => _storageUsedText;
            set
            {
                _storageUsedText = value;
                RaisePropertyChanged("StorageUsedText");
            }
        }

        /// <summary>
        /// Progress value 
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Account View model
        /// </summary>
        public TreeVaultSettingsAcountVM AcountVM { get; }

        /// <summary>
        /// Cancel operations
        /// </summary>
        public override void CancelOperations()
        {
            // Only the nested account view model is asked to cancel; the size refresh started in
            // Activated is not cancelled here.
            AcountVM.CancelOperations();
        }

        /// <summary>
        /// Tab activated
        /// </summary>
        public override void Activated()
        {
            AcountVM.TabActivated();

            // UpdateStorageSizes is async void, so Activated returns before the sizes arrive. The
            // later property changes update the view when they do.
            UpdateStorageSizes();
            base.Activated();
        }

        /// <summary>
        /// Update sizes
        /// </summary>
        private async void UpdateStorageSizes()
        {
            // With no service or no cloud sync service, the refresh does nothing and the previous
            // values remain.
            if (TreeVaultService?.CloudSyncService == null) return;
            try
            {
                var response = await TreeVaultService.CloudSyncService.GetUserProfileService().GetUserSizeAsync(TimeSpan.FromSeconds(30));

                // The total is a fixed 5.0 rather than a value from the response.
                TotalSpace = 5.0;

                // A null response counts as zero used. Example: sizes summing to 1,572,864 give
                // UsedSpace 1.5, AvailableSpace 3.5, ProgressValue 30, and text built from 1.5 and
                // 5.
                double usedStorage = (response?.DocumentsDBSize ?? 0) + (response?.DocumentsMediaSize ?? 0);
                // convert to GBs
                UsedSpace = Math.Round(usedStorage / 1024.0 / 1024.0, 1);
                // Derived from the already rounded used value, so it matches the used figure shown
                // to the user.
                AvailableSpace = Math.Round(TotalSpace - UsedSpace, 1);
                ProgressValue = UsedSpace * 100.0 / TotalSpace;
                StorageUsedText = string.Format(FTM.Shared.GlobalStrings._0_GBUsedOutOf_1_GB, UsedSpace, TotalSpace);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Account manage Command
        /// </summary>
        public ICommand ManageCommand => _manageCommand ?? (_manageCommand = new RelayCommand(ManageExecute));

        /// <summary>
        /// Manage account
        /// </summary>
        private void ManageExecute()
        {
            // The handler is supplied by the creator; when it is null the command does nothing.
            _manageHandler?.Invoke();
        }

        /// <summary>
        /// Change Storage Command
        /// </summary>
        public ICommand ChangeStorageCommand =>
            _changeStorageCommand ?? (_changeStorageCommand = new RelayCommand(ChangeStorageExecute));

        /// <summary>
        /// Show TreeVault account manager dialog
        /// </summary>
        private void ChangeStorageExecute()
        {
            try
            {
                // Opens the account manager on its subscription view, reusing the service's work
                // item.
                var dialog = new FTM.UI.Common.TreeVaultAccountManagerDialog.TreeVaultAccountManager(
                    TreeVaultService.WorkItem, TreeVaultManagerView.Subscription);
                // The WPF dialog gets a native handle so the first open WinForms form can be set
                // as its owner, keeping it modal above that form. If no form is open, the index
                // throws and the catch ignores it, so no dialog is shown.
                WindowInteropHelper helper = new WindowInteropHelper(dialog);
                helper.EnsureHandle();
                helper.Owner = Application.OpenForms[0].Handle;
                dialog.ShowDialog();
            }
            catch
            {
                // nothing
            }
        }
    }
}
