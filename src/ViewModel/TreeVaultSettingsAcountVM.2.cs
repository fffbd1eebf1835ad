/*
 * Backs an account settings tab: it fills the name and email from the user profile service each
 * time the tab is activated or the login state changes, signs the user out, and opens owned modal
 * dialogs to manage the account or change the password. Profile loading and sign-out disable the
 * service's view while they run and enable it again afterwards. One shared cancellation source
 * lets a new load or CancelOperations cancel an earlier load.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.AccountOptions.View;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using Sync.SMK;
using Sync.SMK.Utils;

namespace FTM.UI.Common.ViewModel
{
  public class TreeVaultSettingsAcountVM : ViewModelBase
  {
    private readonly ITreeVaultService _treeVaultService;

    private string _email;
    private string _firstName;
    private string _lastName;
    private string _country;
    private string _state;
    private IList<string> _countryList;
    private IList<string> _stateList;
    private RelayCommand _signOutCommand;
    private RelayCommand _manageAccountCommand;
    private RelayCommand<System.Windows.Window> _changePasswordCommand;
    /// <summary>
    /// Shared by profile loads and CancelOperations; each load replaces it with a fresh source.
    /// </summary>
    CancellationTokenSource _cts = null;

    public string Email
    {
      get { return _email; }
      set
      {
        _email = value;
        RaisePropertyChanged(nameof(Email));
      }
    }

    public string FirstName
    {
      get { return _firstName; }
      set
      {
        _firstName = value;
        RaisePropertyChanged(nameof(FirstName));
      }
    }

    public string LastName
    {
      get { return _lastName; }
      set
      {
        _lastName = value;
        RaisePropertyChanged(nameof(LastName));
      }
    }

    public string Country
    {
      get { return _country; }
      set
      {
        _country = value;
        RaisePropertyChanged(nameof(Country));
      }
    }

    public string State
    {
      get { return _state; }
      set
      {
        _state = value;
        RaisePropertyChanged(nameof(State));
      }
    }

    public IList<string> CountryList
    {
      get { return _countryList; }
      set
      {
        _countryList = value;
        RaisePropertyChanged(nameof(CountryList));
      }
    }

    public IList<string> StateList
    {
      get { return _stateList; }
      set
      {
        _stateList = value;
        RaisePropertyChanged(nameof(StateList));
      }
    }

    public TreeVaultSettingsAcountVM(ITreeVaultService treeVaultService)
    {
      _treeVaultService = treeVaultService;


      List<string> countryList = new List<string>() {"United States"};
      CountryList = countryList;

      List<string> stateList = new List<string>() {"United States"};
      StateList = stateList;

      // Country and State begin at the first entry of each list, so both lists must be non-empty
      // at this point.
      Country = CountryList[0];
      State = StateList[0];
    }

    async private void LoadUserProfile()
    {
      // The view is disabled before the try and enabled again after both catches, so a failure or
      // a cancellation still restores it.
      _treeVaultService.IsEnabledView = false;
      try
      {
        // Signals cancellation to any earlier load still awaiting, before a fresh source is made
        // for this load.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        IUserProfileService vaultService = _treeVaultService.CloudSyncService.GetUserProfileService();
        // With no profile service, the fields stay as they were and the view is simply enabled
        // again.
        if (vaultService != null)
        {
          var response = await vaultService.GetProfileAsync(_cts.Token);
          FirstName = response.FirstName;
          LastName = response.LastName;
          Email = response.Email;


          var result = await PhoneProcessing.GetUserProfileAsync(_treeVaultService.CloudSyncService.SSOGetUserProfileService(), _cts);

          bool ok = result.Item1;
          
          
        }
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception ex)
      {
        // Other failures go to Process, while cancellation is ignored silently by the catch above.
        ex.Process();
      }
      _treeVaultService.IsEnabledView = true;
    }

    public void LoginStateChanged(string email)
    {
      // LoadUserProfile is async void, so this call returns at the first await and the caller
      // doesn't wait for the profile.
      LoadUserProfile();
    }

    public void TabActivated()
    {
      LoadUserProfile();
    }

    public void CancelOperations()
    {
      _cts?.Cancel();
    }

    public ICommand SignOutCommand
    {
      get { return _signOutCommand ?? (_signOutCommand = new RelayCommand(SignOutExecute)); }
    }

    async void SignOutExecute()
    {
      // A failed sign-out goes to Process, and the view is enabled again either way.
      _treeVaultService.IsEnabledView = false;
      try
      {
        await _treeVaultService.CloudSyncService.SSOLogoutAsync();
      }
      catch (Exception ex)
      {
        ex.Process();
      }
      _treeVaultService.IsEnabledView = true;
    }

    public ICommand ManageAccountCommand
    {
      get { return _manageAccountCommand ?? (_manageAccountCommand = new RelayCommand(ManageAccountExecute)); }
    }

    private void ManageAccountExecute()
    {
      // The account options view model gets the Email value shown at the moment the window opens.
      AccountOptionsWindow accountOptionsWindow = new AccountOptionsWindow();
      accountOptionsWindow.DataContext = new AccountOptionsVM(_treeVaultService.CloudSyncService,
        _treeVaultService.MessageBoxService, Email);

      System.Windows.Interop.WindowInteropHelper helper =
        new System.Windows.Interop.WindowInteropHelper(accountOptionsWindow);
      // EnsureHandle creates the native handle before the window is shown, so a Win32 owner handle
      // can be set and the dialog stays above that owner.
      helper.EnsureHandle();
      // A zero owner handle leaves the dialog without an owner.
      if (_treeVaultService.OwnerHandle != IntPtr.Zero)
        helper.Owner = _treeVaultService.OwnerHandle;
      accountOptionsWindow.ShowDialog();
    }

    public ICommand ChangePasswordCommand
    {
      get
      {
        return _changePasswordCommand ??
               (_changePasswordCommand = new RelayCommand<System.Windows.Window>(ChangePasswordExecute));
      }
    }

    private void ChangePasswordExecute(System.Windows.Window w)
    {
      ChangePasswordDlg dlg = new ChangePasswordDlg();
      ChangePasswordVM vm = new ChangePasswordVM(_treeVaultService.CloudSyncService,
        _treeVaultService.MessageBoxService, Email);


      dlg.DataContext = vm;

      System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(dlg);
      helper.EnsureHandle();
      if (_treeVaultService.OwnerHandle != IntPtr.Zero)
        helper.Owner = _treeVaultService.OwnerHandle;
      // ShowDialog blocks this command until the password dialog closes.
      dlg.ShowDialog();
    }
  }
}
