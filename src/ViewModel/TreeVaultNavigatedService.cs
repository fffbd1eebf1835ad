/*
 * Chooses which of two view models appears in the service's Content. It builds one view model per
 * ViewType at construction, then shows the settings one while the cloud sync service reports a
 * logged-in user and the login one otherwise. Each LoginStateChanged event forwards the login to
 * every view model, re-selects the view and invokes the close handler. Dispose detaches that event
 * and disposes the login view model.
 */
using FTM.Connectivity;
using FTM.Shared.Services;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>
        /// Holds one instance per ViewType, created once in the constructor and reused on every
        /// switch.
        /// </summary>
        private Dictionary<ViewType, BaseTreeVaultVM> _items = new Dictionary<ViewType, BaseTreeVaultVM>();
        private IConnectionManager _connectionManager;
        private readonly IMessageBoxService _messageBoxService;
        private readonly Action _manageHandler;
        private readonly Action _registerHandler;
        private readonly Action _closeHandler;
        private readonly ILoginDelegate _loginHandler;

        public TreeVaultNavigatedService(ITreeVaultService treeVaultService, Action manageHandler, Action registerHandler, Action closeHandler, IConnectionManager connectionManager, IMessageBoxService messageBoxService, ILoginDelegate loginHandler = null)
        {
            _messageBoxService = messageBoxService;
            _connectionManager = connectionManager;
            _treeVaultService = treeVaultService;
            // Subscribed before the views are built; Dispose removes the subscription.
            _treeVaultService.CloudSyncService.LoginStateChanged += OnLoginStateChanged;
            _manageHandler = manageHandler;
            _registerHandler = registerHandler;
            _closeHandler = closeHandler;
            _loginHandler = loginHandler;

            foreach (var item in Enum.GetValues(typeof(ViewType)).Cast<ViewType>())
            {
                Registr(item);
            }
            // Registration must come before Navigated, which indexes _items for both keys.
            Navigated();
        }

        /// <summary>
        /// Проверка регистрации обработчиков
        /// </summary>
        /// <param name="type"></param>
        private void Registr(ViewType type)
        {
            // An existing entry is kept and a null from Create is not stored, so each type maps to
            // a single instance.
            if (!_items.ContainsKey(type))
            {
                var view = Create(type);
                if (view == null)
                {
                    return;
                }
                _items.Add(type, view);
            }
        }

        /// <summary>
        /// Создание обработчиков
        /// </summary>
        /// <param name="type"></param>
        BaseTreeVaultVM Create(ViewType type)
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

        /// <summary>
        /// Режим сменился
        /// </summary>
        private void Navigated()
        {
            BaseTreeVaultVM view = null;
            // A null CloudSyncService makes the comparison false, so the login view is chosen.
            view = _treeVaultService.CloudSyncService?.IsLoggedIn == true ? _items[ViewType.Setting] : _items[ViewType.Login];
            _treeVaultService.Content = view;
            // Activated runs on every switch, including when the same view is selected again.
            view.Activated();
        }


        private void OnLoginStateChanged(object sender, LoginStateChangedArgs e)
        {
            foreach (var val in _items.Values)
            {
                // e.Login reaches each view model before the switch, so the view about to be shown
                // has already received it.
                val.LoginChanged(e.Login);
            }
            Navigated();
            // The close handler runs after every login state change.
            _closeHandler?.Invoke();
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
                // While logged in, closing is allowed; otherwise the current content decides, and
                // the answer defaults to true when there is no content.
                if (_treeVaultService?.CloudSyncService?.IsLoggedIn == true)
                {
                    return true;
                }

                return _treeVaultService?.Content?.CanClose ?? true;
            }
        }
    }
}
