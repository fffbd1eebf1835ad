/*
 * Drives the sign-in view. It preloads the saved email and password from application settings,
 * tracks connectivity through the connection manager, and reports failures through
 * INotifyDataErrorInfo, where an error under a null property name applies to the whole form.
 * LoginCommand runs LoginExecute, which disables the view and calls either the injected
 * ILoginDelegate or the cloud sync service's SSO login. It then maps each kind of failure to a
 * form error or a dialog, and writes credentials to settings when the service reports a logged-in
 * state. Dispose detaches the connection-state handler that the constructor attaches.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.WPFValidation;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.UI.Common.CustomMessageBoxes;
using static FTM.Shared.Utils;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.SSO.Model;
using Sync.SMK.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Error = Sync.SMK.SSO.Model.Error;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.ViewModel
{
    public class TreeVaultLoginVM : BaseTreeVaultVM, INotifyDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Event id passed to InstrumentationTracer when a sign-in attempt ends without success.
        /// </summary>
        private const int SignInEventId = 12;

        private readonly IMessageBoxService _messageBoxService;
        private Action _registerAction;
        /// <summary>
        /// Created afresh for each login attempt; CancelCommand, CancelOperations and a lost
        /// connection all cancel the current one.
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
        /// <summary>
        /// Set to false while a login is in flight; this blocks re-entry into LoginExecute and
        /// makes CanClose false.
        /// </summary>
        private bool _isEnabled = true;

        public TreeVaultLoginVM(ITreeVaultService treeVaultService, IMessageBoxService messageBoxService, Action registerAction, Action closeAction, ILoginDelegate loginHandler = null)
            : base(treeVaultService)
        {
            _messageBoxService = messageBoxService;
            // Re-raises the helper's notifications with this view model as the sender, so bound
            // views see this object as the source.
            _notifyDataErrorInfoImpl = new NotifyDataErrorInfoImpl((sender, e) => ErrorsChanged?.Invoke(this, e));
            _registerAction = registerAction;
            _closeAction = closeAction;
            Email = Settings.Default.SCldUN;
            // Settings keep the password as plain text; it is wrapped in a SecureString here and
            // turned back into a string whenever the code needs to read it.
            Password = SecureStringHelper.StringToSecureString(Settings.Default.SCldPD);
            if (!IsConnected())
            {
                // A null property name records a form-level error, which stays until the
                // connection handler clears it.
                _notifyDataErrorInfoImpl.AddError(null, GlobalStrings.NoInternetConnection);
            }
            // Removed in Dispose; until then the connection manager's event keeps a reference to
            // this view model.
            TreeVaultService.ConnectionManager.ConnectionStateChangedEvent += ConnectionManager_ConnectionStateChangedEvent;
            // The setter writes back to Settings only when the value differs from the field, which
            // starts as false.
            IsSaveCredentials = Settings.Default.TreeVaultStoreCredentional;
            _loginHandler = loginHandler;
        }

        public Dispatcher CurrentDispatcher { get; set; }

        /// <summary>
        /// Состояние соединения интернет.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return TreeVaultService.ConnectionManager.ConnectionState; }
        }

        /// <summary>
        /// Tree Vault Cloud Services: Email (or User Name) property
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Tree Vault Cloud Services: Password property
        /// </summary>
        public SecureString Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }
        /// <summary>
        /// Пароль в виде строки
        /// </summary>
        /// <returns></returns>
        private string GetDangerousPassword()
        {
            return SecureStringHelper.DangerousSecureStringToString(Password);
        }
        /// <summary>
        /// Есть соединение или нет
        /// </summary>
        /// <returns></returns>
        private bool IsConnected()
        {
            return ConnectionState == ConnectionState.Connected;
        }
        /// <summary>
        /// Tree Vault Cloud Services: Checkmark property for 'Remember Email and Password in the next launch' 
        /// </summary>
        public bool IsSaveCredentials
        {
            get => _isSaveCredentials;
            set
            {
                if (_isSaveCredentials == value)
                {
                    return;
                }
                // Writes the choice into Settings.Default at once, but Settings.Default.Save runs
                // only inside SaveCredentials.
                _isSaveCredentials = Settings.Default.TreeVaultStoreCredentional = value;
                RaisePropertyChanged(nameof(IsSaveCredentials));
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Tree Vault Cloud Services: Login Command
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return _loginCommand = _loginCommand ??
                    new RelayCommandEx(this.LoginExecute, this.LoginCanExecute);
            }
        }

        /// <summary>
        /// Requires a non-blank password, a non-blank email and a Connected state, so a password of
        /// only spaces keeps the command disabled. The connection handler re-queries this check
        /// whenever connectivity changes.
        /// </summary>
        private bool LoginCanExecute()
        {
            return !string.IsNullOrWhiteSpace(GetDangerousPassword())
                && !string.IsNullOrWhiteSpace(Email)
                && IsConnected();
        }

        private async void LoginExecute()
        {
            // IsEnabled is false while an earlier call is still awaiting, so a second click during
            // a login returns here.
            if (!IsEnabled)
                return;

            if (!LoginCommand.CanExecute(null))
                return;

            bool bRepeat = false;
            bool isLoggedInSuccess = false;
            do
            {
                // Each pass starts with no errors, including the form-level no-connection error;
                // the command can only have run while connected.
                _notifyDataErrorInfoImpl.ClearAllErrors();
                (string propName, string errRes)? errorInfo = null;

                try
                {
                    bRepeat = false;
                    IsEnabled = false;
                    // A new source for each pass, so a cancellation from an earlier attempt does
                    // not affect this one.
                    _cancellationToken = new CancellationTokenSource();
                    try
                    {
                        await ExecuteLogin(Email, Password, _cancellationToken.Token);
                        isLoggedInSuccess = true;
                    }
                    catch (Exception e) when (e.HasCertificateTrustFailure())
                    {
                        // A certificate trust failure is rewrapped as a TrustFailure WebException
                        // so the outer handler reports it as a form-level error.
                        throw new WebException(GlobalStrings.CertificateValidationFailed, WebExceptionStatus.TrustFailure);
                    }
                    catch (OperationCanceledException)
                    {
                        // Rethrown so the outer empty handler ends the attempt quietly, before the
                        // general filter below can treat it as a connection problem.
                        throw;
                    }
                    catch (Exception e) when (!(e is HttpApiException exApi)
                        || (exApi.ErrorCode != 400 && !ExceptionToUserMessageAdapter.IsServerUnavailableFromException(exApi)))
                    {
                        // The filter catches anything that is not an HttpApiException, and API
                        // errors other than code 400 that are not classed as server-unavailable;
                        // these get the cannot-connect dialog. A 400 or a server-unavailable error
                        // passes to the outer handler, which inspects its content.
                        bRepeat = NoConnServerMessageBox();
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // When the connection is gone nothing is shown here, because the connection
                    // handler has already posted the no-internet error.
                    if (IsConnected())
                    {
                        if (ex is WebException webException && webException.Status == WebExceptionStatus.TrustFailure)
                        {
                            errorInfo = (null, GlobalStrings.CertificateValidationFailed);
                        }
                        else if (ex is HttpApiException httpEx)
                        {
                            if (ExceptionToUserMessageAdapter.IsServerUnavailableFromException(httpEx))
                            {
                                // Processes the exception with a callback that opens the
                                // assistance page in the browser.
                                ex.Process((x, y) => {
                                    Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
                                });
                            }
                            else if (httpEx.ErrorContent is Error se)
                            {
                                if (se.Code == Error.CodeEnum.IncorrectPassword)
                                {
                                    // Attaching the error to Password lets the view mark that
                                    // field specifically.
                                    errorInfo = (nameof(Password), GlobalStrings.EnteredPasswordIncorrect);
                                }
                                else if (se.Code == Error.CodeEnum.LockedByNOK)
                                {
                                    ProcessUserHasBeenLockedByNOKError();
                                }
                            }
                        }
                        else
                        {
                            // Any other failure, such as a WebException with a status other than
                            // TrustFailure, gets the cannot-connect dialog.
                            bRepeat = NoConnServerMessageBox();
                        }
                    }
                }
                finally
                {
                    // Runs on every outcome, including cancellation, so the form is re-enabled
                    // whatever happened.
                    IsEnabled = true;

                    if (errorInfo != null)
                    {
                        // Added here, after the ClearAllErrors at the top of the pass, so the
                        // error stays visible until the next attempt.
                        _notifyDataErrorInfoImpl.AddError(errorInfo.Value.propName, errorInfo.Value.errRes);
                    }

                    // Also called on failure; SaveCredentials does nothing unless the cloud sync
                    // service reports being logged in.
                    SaveCredentials(Email, GetDangerousPassword());
                    if (!isLoggedInSuccess)
                    {
                        // Cancelled attempts are traced as errors too, because only a completed
                        // login sets isLoggedInSuccess.
                        InstrumentationTracer.TraceEvent(TraceEventType.Error, (EventId)SignInEventId, "TVSync.LogInError");
                    }
                }
            } while (bRepeat);

            // Закрываем окно, только если залогинились при указанном загрузчике логина. 
            // Потому что в прувен слое закрытие окна мы вынуждены повесить на обработчик закрытия текущего окна
            // а это приводит к тому, что при успешном логине текущее окно никогда не закроется.
            if (isLoggedInSuccess && _loginHandler != null)
            {
                _closeAction();
            }
        }

        /// <summary>
        /// Если обработчик логина не указан, то вызывает dtk.
        /// </summary>
        /// <returns></returns>
        private Task ExecuteLogin(string email, SecureString password, CancellationToken cancelToken)
        {
            // An injected delegate replaces the SSO call entirely; without one, the cloud sync
            // service performs the login.
            if (_loginHandler != null)
            {
                return _loginHandler.Login(email, password, cancelToken);
            }
            else
            {
                return DefaultLoginer(email, password, cancelToken);
            }
        }

        private Task DefaultLoginer(string email, SecureString password, CancellationToken cancelToken)
        {
            // Passes the token of the current CancellationTokenSource field, which LoginExecute
            // creates just before calling ExecuteLogin.
            return TreeVaultService.CloudSyncService.SSOLoginAsync(email, password, _cancellationToken.Token);
        }

        private void ProcessUserHasBeenLockedByNOKError()
        {
            // The assistance button is both listed and passed as the default button. The message
            // is formatted with the email, the live chat label and the live chat address, and the
            // active window owns the dialog.
            var getAssistanceBtn = MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.GetSyncAssistance, LocationProvider.Current.TreeVaultNOKCannotLoginGetAssistance);
            var messageBox = _messageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultCloudServices, //caption
                GlobalStrings.CannotLoginToTVAccount, //header
                String.Format(GlobalStrings.UserHasBeenLockedByNOKMessage, Email,
                    GlobalStrings.TreeVaultLiveChat, LocationProvider.Current.TreeVaultNOKCannotLoginLiveChat.AbsoluteUri), //message

                MessageBoxService.Image.Warning,
                new[] {
                    getAssistanceBtn,
                    MessageBoxPredefinedButtonInfoFactory.CreateCancel()
                },
                getAssistanceBtn,
                Win32API.GetActiveWindow());
            messageBox.ShowDialog();
        }

        /// <summary>
        /// Tree Vault Cloud Services: Cancel Command
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand = _cancelCommand ??
                    new RelayCommand(() =>
                    {
                        // Cancels any login still awaiting before closing, so that attempt ends
                        // through its OperationCanceledException handler.
                        _cancellationToken?.Cancel();
                        _closeAction?.Invoke();
                    });
            }
        }
        /// <summary>
        /// Tree Vault Cloud Services: Forgot Password Command
        /// </summary>
        public RelayCommand<Window> ForgotPassword
        {
            get
            {
                return _forgotPassword = _forgotPassword ??
                    new RelayCommand<Window>(this.ForgotPasswordExecuted);
            }
        }

        private void ForgotPasswordExecuted(Window w)
        {
            try
            {
                if (TreeVaultService != null)
                {
                    // A restore URL is obtained only when CloudSyncService also implements
                    // ICloudSyncManagementService; otherwise url is null and nothing opens.
                    string url = (TreeVaultService?.CloudSyncService as ICloudSyncManagementService)?.GetRestorePasswordUrl(Email);
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        // With an email, the URL is treated as already carrying a query, so the
                        // flag is joined with '&'. With a blank email the flag starts the query
                        // with '?', giving url + "?viewer=browser".
                        var postfix = "&";
                        if (string.IsNullOrWhiteSpace(Email))
                        {
                            postfix = "?";
                        }
                        Utils.OpenUrlInBrowser(url + postfix + "viewer=browser");
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while building or opening the URL is ignored, and the command does
                // nothing.
                return;
            }
        }

        /// <summary>
        /// Tree Vault Cloud Services: Create an Account Command
        /// </summary>
        public RelayCommand CreateAccount
        {
            get
            {
                return _createAccount = _createAccount ??
                    new RelayCommand(this.CreateAccountCommandExecuted);
            }
        }

        private void CreateAccountCommandExecuted()
        {
            _registerAction?.Invoke();
        }

        /// <summary>
        /// Tree Vault Cloud Services: Help Command
        /// </summary>
        public RelayCommand HelpCommand
        {
            get
            {
                return _helpCommand = _helpCommand ??
                    new RelayCommand(this.HelpCommandExecuted);
            }
        }

        private void HelpCommandExecuted()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, "/c_Plan/Storing_Your_Trees_in_TreeVault_Cloud.htm");
        }

        private void SaveCredentials(string email, string password)
        {
            // Nothing is written unless the service reports a logged-in state.
            if (TreeVaultService.CloudSyncService.IsLoggedIn)
            {
                // Reads the Email and Password properties rather than the arguments; with saving
                // turned off, empty strings are stored.
                Settings.Default.SCldUN = IsSaveCredentials ? Email : string.Empty;
                Settings.Default.SCldPD = IsSaveCredentials ? GetDangerousPassword() : string.Empty;
                Settings.Default.Save();
                // Reloads both fields from what was stored, so with saving turned off the form is
                // cleared after sign-in and Email becomes empty.
                Email = Settings.Default.SCldUN;
                Password = SecureStringHelper.StringToSecureString(Settings.Default.SCldPD);
            }
        }

        public override void CancelOperations()
        {
            _cancellationToken?.Cancel();
            base.CancelOperations();
        }

        public override bool CanClose
        {
            // False while a login is running, so an owner that checks CanClose will not close the
            // view in the middle of an attempt.
            get { return IsEnabled; }
        }

#region Недоработки ИИСа
        /// <summary>
        /// ИИС в качестве передачи строковой ошибки использует EnumMember.Value
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        private string GetFirstEnumMemberAttrValue(Type enumType, object enumVal)
        {
            // Looks up the enum member named by the value's ToString, takes the first match, and
            // returns the Value of its first EnumMemberAttribute, or null when there is none.
            return enumType
                .GetMember(enumVal.ToString())[0].GetCustomAttributes(false)
                .OfType<EnumMemberAttribute>().FirstOrDefault()?.Value;
        }


#endregion


        #region Служебное
        private bool NoConnServerMessageBox()
        {
            // Shows a modal error dialog owned by the process main window, with a get-assistance
            // button as the default and a cancel button.
            var getAssistanceBtn = Helpers.FTMTreeVaultMessageBoxPredefinedButtonInfoFactory.CreateGetAssistance();
            var messageBox = _messageBoxService.CreateStandardDialog(
                GlobalStrings.TreeVaultCloudServices, // caption
                GlobalStrings.CannotConnectToTreeVault,
                GlobalStrings.CannotConnectToTreeVaultCloudServicesText + GlobalStrings.FamilyTreeMakerSupport + ".",
                MessageBoxService.Image.Error,
                new[] {
                    getAssistanceBtn,
                    MessageBoxPredefinedButtonInfoFactory.CreateCancel()
                },
                getAssistanceBtn,
                Process.GetCurrentProcess().MainWindowHandle);
            messageBox.ShowDialog();
            // The result feeds bRepeat in LoginExecute; returning false means the login loop ends
            // after this pass.
            return false;
        }
        private string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        private void ConnectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            // Any state other than Connected cancels a running login and posts the form-level
            // no-internet error; regaining the connection removes that error.
            if (e.CurrentState != ConnectionState.Connected)
            {
                _cancellationToken?.Cancel();
                _notifyDataErrorInfoImpl.AddError(null, GlobalStrings.NoInternetConnection);
            }
            else
            {
                _notifyDataErrorInfoImpl.ClearError(null);
            }
            // Makes WPF re-query CanExecute, so LoginCommand reflects the new connectivity.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return _notifyDataErrorInfoImpl.HasErrors; }
        }

        /// <summary>
        /// Delegates to the helper; errors added with a null property name are the form-level ones.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return _notifyDataErrorInfoImpl.GetErrors(propertyName);
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            TreeVaultService.ConnectionManager.ConnectionStateChangedEvent -=  ConnectionManager_ConnectionStateChangedEvent;
        }

        #endregion
    }
}
