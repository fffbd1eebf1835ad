/*
 * Backs the TreeVault sign-in form. It pre-fills the email and password from application settings,
 * checks that a login can run, and performs the login through either a supplied ILoginDelegate or
 * the cloud sync service's SSO login. Failures become field errors or message boxes.
 * Connection-state events from the service's connection manager cancel an in-flight login and add
 * or clear a form-level offline error. Errors are exposed through INotifyDataErrorInfo by
 * delegating to a NotifyDataErrorInfoImpl, and Dispose detaches the connection event.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.WPFValidation;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Helpers;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.LocationConfiguration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static FTM.Shared.Services.MessageBoxService;
using Sync.JALTALOR;
using Sync.JALTALOR.Services.GeneralClient;
using Sync.JALTALOR.Utils;
using Sync.JALTALOR.SSO.Model;
using IMessageBoxService = FTM.Shared.Services.IMessageBoxService;

namespace FTM.UI.Common.ViewModel
{
    /// <summary>
    ///  View model of Tree Vault Login dialog.
    /// </summary>
    public class TreeVaultLoginVM : BaseTreeVaultVM, INotifyDataErrorInfo, IDisposable
    {
        private readonly IMessageBoxService _messageBoxService;
        private Action _registerAction;
        /// <summary>
        /// Replaced at the start of each login attempt and shared by Cancel, CancelOperations and
        /// the connection handler. Cancelling it stops the attempt in progress, and the null checks
        /// make it a no-op before the first one.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private Action _closeAction;
        private bool _isSaveCredentials;
        private ILoginDelegate _loginHandler;
        private string _email;

        private SecureString _password;

        private ICommand _loginCommand;

        private RelayCommand _cancelCommand;

        private RelayCommand<Window> _forgotPassword;

        private RelayCommand _createAccount;

        private RelayCommand _helpCommand;

        private readonly NotifyDataErrorInfoImpl _notifyDataErrorInfoImpl;

        private bool _isEnabled = true;

        /// <summary>
        /// Tree Vault Login VM constructor
        /// </summary>
        /// <param name="treeVaultService">
        /// Tree Vault Service
        /// </param>
        /// <param name="messageBoxService">
        /// Message Box Service
        /// </param>
        /// <param name="registerAction">
        /// Register page handler
        /// </param>
        /// <param name="closeAction">
        /// Close tab handler
        /// </param>
        /// <param name="loginHandler">
        /// Override login
        /// </param>
        public TreeVaultLoginVM(ITreeVaultService treeVaultService, IMessageBoxService messageBoxService,
            Action registerAction, Action closeAction, ILoginDelegate loginHandler = null) : base(treeVaultService)
        {
            _messageBoxService = messageBoxService;
            // Re-raises the helper's change notifications with this view model as the sender, so
            // bound views see the errors as belonging to it.
            _notifyDataErrorInfoImpl = new NotifyDataErrorInfoImpl((sender, e) => ErrorsChanged?.Invoke(this, e));

            _registerAction = registerAction;
            _closeAction = closeAction;

            // Stored credentials are loaded on construction. After a login with saving off,
            // SaveCredentials empties them, so these may be empty.
            Email = Settings.Default.SCldUN;
            Password = SecureStringHelper.StringToSecureString(Settings.Default.SCldPD);

            if (!IsConnected())
            {
                // A null property name marks an entity-level error, shown for the whole form
                // rather than one field.
                _notifyDataErrorInfoImpl.AddError(null, GlobalStrings.NoInternetConnection);
            }

            // This subscription is removed in Dispose. Until then the connection manager holds a
            // reference to this view model.
            TreeVaultService.ConnectionManager.ConnectionStateChangedEvent += ConnectionManager_ConnectionStateChangedEvent;

            IsSaveCredentials = Settings.Default.TreeVaultStoreCredentional;

            _loginHandler = loginHandler;
        }

        /// <summary>
        /// Current dispatcher
        /// </summary>
        public Dispatcher CurrentDispatcher { get; set; }

        /// <summary>
        /// Connection State
        /// </summary>
        public ConnectionState ConnectionState =>
            TreeVaultService.ConnectionManager.ConnectionState;

        /// <summary>
        /// UserName
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        public SecureString Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Get dangerous password
        /// </summary>
        /// <returns></returns>
        private string GetDangerousPassword()
        {
            return SecureStringHelper.DangerousSecureStringToString(Password);
        }

        /// <summary>
        /// Is connected?
        /// </summary>
        /// <returns></returns>
        private bool IsConnected()
        {
            return ConnectionState == ConnectionState.Online;
        }

        /// <summary>
        /// Is Save Credentials
        /// </summary>
        public bool IsSaveCredentials
        {
            get => _isSaveCredentials;
            set
            {
                // The equality check avoids rewriting the setting and raising a notification when
                // a binding echoes the same value.
                if (_isSaveCredentials == value) return;
                // The value is written to the setting immediately. Within this class it is
                // persisted by the Save call in SaveCredentials.
                _isSaveCredentials = Settings.Default.TreeVaultStoreCredentional = value;
                RaisePropertyChanged("IsSaveCredentials");
            }
        }

        /// <summary>
        /// Login dialog isEnabled
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Loin Command
        /// </summary>
        public ICommand LoginCommand => _loginCommand ??
                                        (_loginCommand = new RelayCommandEx(LoginExecute, LoginCanExecute));

        /// <summary>
        /// Can execute login?
        /// </summary>
        /// <returns></returns>
        private bool LoginCanExecute()
        {
            // The password is converted to a plain string for the blank check. All three
            // conditions must hold, and the connection condition is why connection changes call
            // InvalidateRequerySuggested.
            return !string.IsNullOrWhiteSpace(GetDangerousPassword()) && !string.IsNullOrWhiteSpace(Email) &&
                   IsConnected();
        }

        /// <summary>
        /// Login
        /// </summary>
        private async void LoginExecute()
        {
            // IsEnabled is false while an attempt runs, so repeated clicks or Enter presses are
            // ignored instead of starting a second login.
            if (!IsEnabled) return;
            if (!LoginCommand.CanExecute(null)) return;

            var bRepeat = false;
            var isLoggedInSuccess = false;
            // bRepeat is only set from NoConnServerMessageBox, which returns false, so the loop
            // body runs once per command execution.
            do
            {
                // Errors from the previous attempt, including any form-level message, are cleared
                // before trying again.
                _notifyDataErrorInfoImpl.ClearAllErrors();
                (string, string)? errorInfo = null;
                try
                {
                    bRepeat = false;
                    IsEnabled = false;
                    _cancellationToken = new CancellationTokenSource();
                    try
                    {
                        await ExecuteLogin(Email, Password, _cancellationToken.Token);
                        isLoggedInSuccess = true;
                    }
                    catch (Exception certEx) when (certEx.HasCertificateTrustFailure())
                    {
                        // Certificate trust failures are rethrown as a WebException with
                        // TrustFailure status. An exception thrown inside a catch block is not
                        // caught by the sibling catch below, so it reaches the outer handler,
                        // which shows the certificate error.
                        throw new WebException(GlobalStrings.CertificateValidationFailed,
                            WebExceptionStatus.TrustFailure);
                    }
                    catch (Exception cloudEx) when (!(cloudEx is OperationCanceledException) &&
                                                    (!(cloudEx is HttpApiException apiEx) ||
                                                    !((apiEx.ErrorCode == 400) ||
                                                      apiEx.IsServerUnavailableFromException())))
                    {
                        bRepeat = NoConnServerMessageBox();
                    }
                }
                catch (OperationCanceledException)
                {
                    // nothing to do
                }
                catch (Exception ex)
                {
                    // When the service is not online, no error is added here; the offline message
                    // comes from the connection-state handler instead.
                    if (IsConnected())
                    {
                        if (ex is WebException &&
                            ((WebException)ex).Status == WebExceptionStatus.TrustFailure)
                        {
                            errorInfo = (null, GlobalStrings.CertificateValidationFailed);
                        }
                        else if (ex is HttpApiException apiex)
                        {
                            if (apiex.IsServerUnavailableFromException())
                            {
                                // Server-unavailable errors are handled by the exception's own
                                // Process method. The callback given to it opens the TreeVault
                                // assistance page in the browser.
                                apiex.Process((msgBox, btnIndex) =>
                                {
                                    Utils.OpenUrlInBrowser(((ILocationSet)LocationProvider.Current).TreeVaultAssistanceURL.AbsoluteUri);
                                });
                            }
                            else if (apiex.ErrorContent is Error err)
                            {
                                // Only two error codes get specific handling. Invalid credentials
                                // attach an error to the Password field, and a locked user opens
                                // the locked-account dialog. Any other code is left without a
                                // message.
                                switch (err.Code)
                                {
                                    case Error.CodeEnum.E_APP_AUTH_INVALID:
                                        errorInfo = (nameof(Password), GlobalStrings.EnteredPasswordIncorrect);
                                        break;
                                    case Error.CodeEnum.E_SSO_USER_LOCKED:
                                        ProcessUserHasBeenLockedByNOKError();
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            bRepeat = NoConnServerMessageBox();
                        }
                    }
                }
                finally
                {
                    // Runs on success and failure alike. The form is re-enabled, the chosen error
                    // is shown, and credentials are stored or cleared, which SaveCredentials does
                    // only when the service reports a logged-in user.
                    IsEnabled = true;
                    if (errorInfo != null) _notifyDataErrorInfoImpl.AddError(errorInfo.Value.Item1, errorInfo.Value.Item2);
                    SaveCredentials(Email, GetDangerousPassword());
                }
            } while (bRepeat);
            // The close action runs after a successful login only when a custom login delegate was
            // supplied. With the default SSO login, the view model does not close itself here.
            if (isLoggedInSuccess && _loginHandler != null)
                _closeAction.Invoke();
        }

        /// <summary>
        /// Lets a caller replace the sign-in step while keeping the error handling and credential
        /// saving in LoginExecute.
        /// </summary>
        private Task ExecuteLogin(string email, SecureString password, CancellationToken cancelToken)
        {
            if (_loginHandler != null)
                return _loginHandler.Login(email, password, cancelToken);
            else
                return DefaultLoginer(email, password, cancelToken);
        }

        private Task DefaultLoginer(string email, SecureString password, CancellationToken cancelToken)
            => TreeVaultService.CloudSyncService.SSOLoginAsync(email, password, _cancellationToken.Token);


        /// <summary>
        /// Shows an error dialog owned by the currently active window. Its message is filled with
        /// the entered email and the live-chat link, and it offers an assistance button as the
        /// default plus a cancel button.
        /// </summary>
        private void ProcessUserHasBeenLockedByNOKError()
        {
            var assist = MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.GetSyncAssistance,
                ((ILocationSet)LocationProvider.Current).TreeVaultNOKCannotLoginGetAssistance);
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            _messageBoxService.CreateStandardDialog(
                                    GlobalStrings.TreeVaultCloudServices,
                                    GlobalStrings.CannotLoginToTVAccount,
                                    string.Format(GlobalStrings.UserHasBeenLockedByNOKMessage,
                                    Email,
                                    GlobalStrings.TreeVaultLiveChat,
                                    ((ILocationSet)LocationProvider.Current).TreeVaultNOKCannotLoginLiveChat.AbsoluteUri),
                                    Image.Error,
                                    new[]
                                    {
                                        assist,
                                        cancel
                                    },
                                    assist,
                                    Win32API.GetActiveWindow()).ShowDialog();
        }

        /// <summary>
        /// Cancel 
        /// </summary>
        public RelayCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
            {
                // Cancelling first stops an in-flight login before the close action runs; each
                // call is skipped when its target is null.
                _cancellationToken?.Cancel();
                _closeAction?.Invoke();
            }));

        /// <summary>
        /// Forgot Password
        /// </summary>
        public RelayCommand<Window> ForgotPassword =>
            _forgotPassword ?? (_forgotPassword = new RelayCommand<Window>(ForgotPasswordExecuted));

        /// <summary>
        /// To Password recovery page
        /// </summary>
        /// <param name="w"></param>
        private void ForgotPasswordExecuted(Window w)
        {
            // The restore-password URL is only available when the cloud sync service also
            // implements ICloudSyncManagementService; otherwise url is null and nothing opens. Any
            // exception from getting or opening the URL is ignored.
            try
            {
                if (TreeVaultService != null)
                {
                    var url = ((TreeVaultService?.CloudSyncService as ICloudSyncManagementService)
                                    ?.GetRestorePasswordUrl(Email));
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        Utils.OpenUrlInBrowser(url);
                    }
                }
            }
            catch (Exception)
            {
                    
            }
        }

        /// <summary>
        ///  Create account Command
        /// </summary>
        public RelayCommand CreateAccount => _createAccount ?? (_createAccount = new RelayCommand(CreateAccountCommandExecuted));

        /// <summary>
        /// Create account 
        /// </summary>
        private void CreateAccountCommandExecuted()
        {
            _registerAction?.Invoke();
        }

        /// <summary>
        /// Help command
        /// </summary>
        public RelayCommand HelpCommand =>
            _helpCommand ?? (_helpCommand = new RelayCommand(HelpCommandExecuted));

        /// <summary>
        /// Open help
        /// </summary>
        private void HelpCommandExecuted()
        {
            // Opens a fixed topic of the local help file.
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(),
                System.Windows.Forms.HelpNavigator.Topic,
                @"/c_Plan/Storing_Your_Trees_in_TreeVault_Cloud.htm");
        }

        /// <summary>
        /// Save user name/password
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        private void SaveCredentials(string email, string password)
        {
            // Nothing is stored unless the service reports a logged-in user. The fields are then
            // reloaded from settings. With saving off, both Email and Password become empty after
            // a successful login; with saving on, they keep the values just saved.
            if (TreeVaultService.CloudSyncService.IsLoggedIn)
            {
                Settings.Default.SCldUN = IsSaveCredentials ? Email : string.Empty;
                Settings.Default.SCldPD = IsSaveCredentials ? GetDangerousPassword() : string.Empty;
                Settings.Default.Save();

                Email = Settings.Default.SCldUN;
                Password = SecureStringHelper.StringToSecureString(Settings.Default.SCldPD); 
            }
        }

        /// <summary>
        /// Cancel operations
        /// </summary>
        public override void CancelOperations()
        {
            // Cancels the running login, if any; the base implementation does nothing.
            _cancellationToken?.Cancel();
            base.CancelOperations();
        }

        /// <summary>
        /// Can close Login dialog
        /// </summary>
        public override bool CanClose => IsEnabled;

        /// <summary>
        /// Get first enum attribute
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        private string GetFirstEnumMemberAttrValue(Type enumType, object enumVal)
        {
            // Looks up the enum field named by the value's ToString and returns its
            // EnumMemberAttribute value, or null when the field has no such attribute. The value
            // must match a declared member name, because GetMember otherwise returns an empty
            // array and indexing it throws.
            return enumType.GetMember(enumVal.ToString())[0]
                  .GetCustomAttributes(false).OfType<System.Runtime.Serialization.EnumMemberAttribute>()
                  .FirstOrDefault()?.Value;
        }

        /// <summary>
        /// No Connection to Server
        /// </summary>
        /// <returns></returns>
        private bool NoConnServerMessageBox()
        {
            // Shows a warning that TreeVault cannot be reached, owned by the process's main
            // window, with a get-assistance button as the default. It always returns false, so the
            // login loop does not repeat.
            var assist = FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var cancel = MessageBoxPredefinedButtonInfoFactory.CreateCancel();
            _messageBoxService.CreateStandardDialog(
                                    GlobalStrings.TreeVaultCloudServices,
                                    GlobalStrings.CannotConnectToTreeVault,
                                    GlobalStrings.CannotConnectToTreeVaultCloudServicesText + GlobalStrings.FamilyTreeMakerSupport + ".",
                                    Image.Warning,
                                    new[]
                                    {
                                        assist,
                                        cancel
                                    },
                                    assist,
                                    Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
            return false;
        }

        /// <summary>
        /// Assembly version
        /// </summary>
        private string AssemblyVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Connection Manager_Connection State Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            // Any state other than Online cancels the running login and adds the form-level
            // offline error. Returning online clears only the null-keyed error.
            if (e.CurrentState != ConnectionState.Online)
            {
                _cancellationToken?.Cancel();
                _notifyDataErrorInfoImpl.AddError(null, FTM.Shared.GlobalStrings.NoInternetConnection);
            }
            else
            {
                _notifyDataErrorInfoImpl.ClearError(null);
            }
            // Makes WPF re-query CanExecute, so the login button follows the connection state that
            // LoginCanExecute checks.
            CommandManager.InvalidateRequerySuggested();
        }

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _notifyDataErrorInfoImpl.HasErrors;

        /// <summary>
        /// Passing null returns the form-level messages, such as the offline and certificate
        /// errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return _notifyDataErrorInfoImpl.GetErrors(propertyName);
        }
        #endregion

        public void Dispose()
        {
            // Detaches the handler added in the constructor, so the connection manager no longer
            // references this instance.
            TreeVaultService.ConnectionManager.ConnectionStateChangedEvent -= ConnectionManager_ConnectionStateChangedEvent;
        }
    }
}
