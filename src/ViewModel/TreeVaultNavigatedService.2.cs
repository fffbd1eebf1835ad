/*
 * Builds one tree-vault view model for each enum value, shows the login one as the service's
 * content, and passes cloud login-state changes to every view model before calling the close
 * callback. The constructor subscribes to LoginStateChanged and Dispose unsubscribes, so each
 * instance must be disposed to stop getting events. CanClose lets a host ask whether the window
 * may close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Connectivity;
using FTM.Shared.Services;
using Sync.SMK;

namespace FTM.UI.Common.ViewModel
{
  public class TreeVaultNavigatedService : IDisposable
  {
    private enum ViewType
    {
      Login,
      Setting
    }

    private ITreeVaultService _treeVaultService;
    private IConnectionManager _connectionManager;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// Filled once in the constructor, so Navigated and Dispose can index the Login entry directly
    /// without checking for it first.
    /// </summary>
    private Dictionary<ViewType, BaseTreeVaultVM> _items = new Dictionary<ViewType, BaseTreeVaultVM>();

    readonly Action _manageHandler;
    readonly Action _registerHandler;
    readonly Action _closeHandler;
    private readonly ILoginDelegate _loginHandler;

    public TreeVaultNavigatedService(ITreeVaultService treeVaultService, Action manageHandler, Action registerHandler,
      Action closeHandler, IConnectionManager connectionManager,  IMessageBoxService messageBoxService, ILoginDelegate loginHandler = null)
    {
      _messageBoxService = messageBoxService;
      _connectionManager = connectionManager;
      _treeVaultService = treeVaultService;
      _treeVaultService.CloudSyncService.LoginStateChanged += OnLoginStateChanged;
      _manageHandler = manageHandler;
      _registerHandler = registerHandler;
      _closeHandler = closeHandler;
      _loginHandler = loginHandler;
      // Each enum value is registered once, and Create returns null for any type it doesn't list,
      // so that type gets no entry.
      foreach (ViewType t in Enum.GetValues(typeof(ViewType)).Cast<ViewType>())
      {
        Registr(t);
      }

      Navigated();
    }

    private void Registr(ViewType type)
    {
      if (!_items.ContainsKey(type))
      {
        BaseTreeVaultVM viewModel = Create(type);
        if (viewModel != null)
          _items.Add(type, viewModel);
      }
    }

    private BaseTreeVaultVM Create(ViewType type)
    {
      switch (type)
      {
        case ViewType.Login:
          return new TreeVaultLoginVM(_treeVaultService, _messageBoxService, _registerHandler, _closeHandler, _loginHandler);
        case ViewType.Setting:
          return new TreeVaultSettingVM(_treeVaultService, _manageHandler, _connectionManager);
        default:
          return null;
      }
    }

    private void Navigated()
    {
      BaseTreeVaultVM viewModel = null;

      viewModel = _items[ViewType.Login];

      _treeVaultService.Content = viewModel;

      // Activated runs only after the view model has become the service's Content.
      viewModel.Activated();
    }

    private void OnLoginStateChanged(object sender, Tuple<bool, string> e)
    {
      foreach (BaseTreeVaultVM baseTreeVaultVM in _items.Values)
      {
        // Only the string half of the event tuple is passed on to the view models; the bool half
        // is not read here.
        baseTreeVaultVM.LoginChanged(e.Item2);
      }
      _closeHandler.Invoke();
    }

    public void Dispose()
    {
      if (_treeVaultService != null && _treeVaultService.CloudSyncService != null)
      {
        _treeVaultService.CloudSyncService.LoginStateChanged -= OnLoginStateChanged;
      }
      (_items[ViewType.Login] as TreeVaultLoginVM)?.Dispose();
    }

    public bool CanClose
    {
      get
      {
        // True when the user is logged in; otherwise the current content decides, and a null
        // service, sync service or content also lets the window close, because null != false is
        // true.
        return _treeVaultService?.CloudSyncService?.IsLoggedIn == true ||
                _treeVaultService?.Content?.CanClose != false;
      }
    }
  }
}
