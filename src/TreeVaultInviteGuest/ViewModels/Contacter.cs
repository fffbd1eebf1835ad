/*
 * Fetches contact lists from five sources (Google, Outlook, new Outlook, Windows contacts and
 * Windows People) and caches each list in a property alongside a Has… flag. The constructor
 * resolves the Google, Outlook and new Outlook services from the work item and creates the two
 * Windows managers; the People manager is left null if it cannot be created. Each Get… method does
 * nothing while its flag is true. Otherwise it passes the provider's task through
 * GetContactsProcess, which raises StartProcessing before awaiting and StopProcessing afterwards,
 * and sets the flag only for a non-empty list. Release… methods clear the list and flag so the
 * next Get… fetches again; the Google and new Outlook ones also log out. The Get… methods are
 * async void, so callers cannot await them and see results only through the properties.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Web.SessionState;
using System.Windows;
using System.Windows.Interop;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.OAuthDialog;
using FTM.UI.Common.Services;
using GoogleContacts.People;
using MyFamily.Shared.Contacts;
using Microsoft.Practices.CompositeUI;
using OutlookContacts;
using OutlookNewContacts;
using WindowsContacts;
using WinPeopleContacts;
using Windows.System;
using ContactManager = WindowsContacts.ContactManager;
using MyFamily.Shared.LocationConfiguration;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

#endregion

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class Contacter : ViewModelBase
    {
        /// <summary>
        /// Source of the contact services and of the message box service used for the Google and
        /// Windows People dialogs.
        /// </summary>
        private readonly WorkItem _workItem;
        private readonly GoogleContacts.IGoogleServices _googleSrv;
        private IOutlookContactsService _outlookSrv;
        private ContactManager _windowsContactManager;
        /// <summary>
        /// Null when its constructor threw; GetWindowsPeopleContacts checks for this and then does
        /// nothing.
        /// </summary>
        private WinPeopleContactManager _windowsPeopleManager;
        private readonly IOutlookNewContactsService _outlookNewSrv;

        /// <summary>
        /// Raised by GetContactsProcess just before a provider task is awaited.
        /// </summary>
        public event Action StartProcessing;

        /// <summary>
        /// Raised in GetContactsProcess's finally block, so it pairs with StartProcessing even when
        /// the provider task faults or is cancelled.
        /// </summary>
        public event Action StopProcessing;

        /// <summary>
        /// Each list starts empty, but it can become null if GetContactsProcess returns null, so
        /// readers should null-check the list as the Get… methods do.
        /// </summary>
        public IEnumerable<IContactItem> GoogleContacts { get; private set; } = Enumerable.Empty<IContactItem>();

        public IEnumerable<IContactItem> OutlookContacts { get; private set; } = Enumerable.Empty<IContactItem>();

        public IEnumerable<IContactItem> WindowsContacts { get; private set; } = Enumerable.Empty<IContactItem>();

        public IEnumerable<IContactItem> WindowsPeopleContacts { get; private set; } = Enumerable.Empty<IContactItem>();

        public IEnumerable<IContactItem> OutlookNewContacts { get; private set; } = Enumerable.Empty<IContactItem>();

        public Contacter(WorkItem workItem)
        {
            _workItem = workItem;
            _googleSrv = _workItem.Services.Get<GoogleContacts.IGoogleServices>();
            _outlookSrv = _workItem.Services.Get<IOutlookContactsService>();
            _outlookNewSrv = _workItem.Services.Get<IOutlookNewContactsService>();
            _windowsContactManager = new ContactManager();
            // Any exception from the People manager's constructor is absorbed here, which turns
            // the Windows People source off for this instance instead of failing the whole view
            // model.
            try
            {
                _windowsPeopleManager = new WinPeopleContactManager();
            }
            catch
            {
                _windowsPeopleManager = null;
            }
        }

        #region Google

        /// <summary>
        /// The indicator that previously got google contacts
        /// </summary>
        public bool HasGoogleContacts
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Get google contacts
        /// </summary>
        /// <param name="ct">cancelation token</param>
        public async void GetGoogleContacts(CancellationToken ct = default)
        {
            // Contacts already fetched are kept; a repeat call only does work after an empty
            // result, a failure or ReleaseGoogleContacts.
            if (HasGoogleContacts == false)
            {
                try
                {
                    // Local source cancelled when the user closes the OAuth dialog without
                    // confirming; its token, not the ct argument, is the one given to
                    // LoginUserCheckAsync.
                    var cts = new CancellationTokenSource();

                        // The first callback receives the authorization URI, shows the OAuth
                        // dialog and returns the view model's Result; the second shows a warning
                        // about a Google contacts access problem.
                        await _googleSrv.LoginUserCheckAsync((getUri, redirectUri) =>
                        {
                            var dialog = new OAuthDialog.OAuthDialog();

                            // Owner is the currently active window, falling back to the main form
                            // when there is none, so the modal dialog opens over the right window.
                            var _handleServiceOwner = Win32API.GetActiveWindow();
                            if (_handleServiceOwner == IntPtr.Zero)
                                _handleServiceOwner = FTMApplicationContext.Instance.MainForm.Handle;
                            new WindowInteropHelper(dialog).Owner = _handleServiceOwner;

                            var viewModel = new OAuthViewModel((getUri), new int[] { 4501 }, false);

                            dialog.DataContext = viewModel;
                            // Invoke blocks until the delegate finishes, and ShowDialog blocks
                            // until the dialog closes, so Result below is read only after the user
                            // is done.
                            dialog.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    // A null dialog result counts as false, so closing the window
                                    // any way other than confirming cancels the token.
                                    bool dialogResult = dialog.ShowDialog() ?? false;

                                    //// Cancel getting the token if the dialog was closed by the user
                                    if (dialogResult == false)
                                    {
                                        Debug.Write("");
                                        Debug.WriteLine("Contacter.GetGoogleContacts(): - operation has been canceled by user.");
                                        Debug.WriteLine("");

                                        cts.Cancel();
                                    }
                                }
                                catch { }

                            });

                            // Returned even after cancellation; cts is what signals that the user
                            // backed out.
                            return viewModel.Result;

                        }, () =>
                        {
                            var okButton = MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.OK);
                            // The owner here is the process main window handle rather than the
                            // active window used for the OAuth dialog.
                            IMessageBox messageBox = _workItem?.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(
                                GlobalStrings.WindowTitleBlank,
                                GlobalStrings.GoogleContactAccessProblemTitle,
                                GlobalStrings.GoogleContactAccessProblemDesc,
                                image: MessageBoxService.Image.Warning,
                                leftToRightButtons: new MessageBoxService.ButtonInfo[]
                                {
                                    okButton,
                                },
                                defaultButton: okButton,
                                ownerHandle: System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

                            try
                            {
                                messageBox.ShowDialog();
                            }
                            catch { }
                            return;
                        }, cts.Token);

                        // Contacts are requested only when login succeeded; a failed login or a
                        // null Contacts service leaves GoogleContacts unchanged.
                        if (_googleSrv.IsLoggedIn)
                        {
                            IGoogleContactsService csrv = _googleSrv.Contacts;
                            if (csrv != null)
                            {
                                GoogleContacts = await GetContactsProcess(csrv.GetContactsAsync());
                                // An empty list leaves the flag false, so the next call repeats
                                // login and fetch.
                                if (GoogleContacts?.Any() == true)
                                    HasGoogleContacts = true;

                            }
                        }
                }
                catch (OperationCanceledException ex)
                {
                    Debug.WriteLine($"Google Contacts operation has been canceled bacause service was not logined.");
                    // Cancellation resets the list to empty and leaves HasGoogleContacts false, so
                    // the call can simply be retried.
                    GoogleContacts = Enumerable.Empty<IContactItem>();
                }
                catch (Exception ex)
                {
                    // Any other failure is swallowed the same way: the list is emptied and the
                    // flag stays false.
                    GoogleContacts = Enumerable.Empty<IContactItem>();
                }
            }
        }

        /// <summary>
        /// Release google contacts
        /// </summary>
        public void ReleaseGoogleContacts()
        {
            // Logging out here means the next GetGoogleContacts goes through the OAuth login
            // again; the CancellationToken.None token means the logout cannot be cancelled.
            if (HasGoogleContacts)
            {
                _googleSrv.Logout(CancellationToken.None);
                GoogleContacts = Enumerable.Empty<IContactItem>();
                HasGoogleContacts = false;
            }
        }

        #endregion

        #region Outlook

        /// <summary>
        /// The indicator that previously got Outlook contacts
        /// </summary>
        public bool HasOutlookContacts
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Get Outlook contacts
        /// </summary>
        /// <param name="ct">cancelation token</param>
        public async void GetOutlookContacts(CancellationToken ct = default)
        {
            // Unlike Google, there is no login step; the service's task is awaited directly
            // through GetContactsProcess.
            if (HasOutlookContacts == false)
            {
                try
                {
                    // For example, a result with three items sets HasOutlookContacts, while zero
                    // items leaves it false and the next call fetches again.
                    OutlookContacts = await GetContactsProcess(_outlookSrv.GetContactsAsync());
                    if (OutlookContacts?.Any() == true)
                        HasOutlookContacts = true;
                }
                catch (OperationCanceledException ex)
                {
                    Debug.WriteLine($"Outlook Contacts operation has been canceled bacause service was not logined.");
                    OutlookContacts = Enumerable.Empty<IContactItem>();
                }
                catch (Exception ex)
                {
                    OutlookContacts = Enumerable.Empty<IContactItem>();
                }
            }
        }

        /// <summary>
        /// Release Outlook contacts
        /// </summary>
        public void ReleaseOutlookContacts()
        {
            if (HasOutlookContacts)
            {
                // Unlike the Google and new Outlook release methods, this makes no logout call and
                // only drops the cached list.
                OutlookContacts = Enumerable.Empty<IContactItem>();
                HasOutlookContacts = false;
            }
        }

        #endregion

        #region Windows

        /// <summary>
        /// The indicator that previously got Windows contacts
        /// </summary>
        public bool HasWindowsContacts
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Get Windows contacts
        /// </summary>
        /// <param name="ct">cancelation token</param>
        public async void GetWindowsContacts(CancellationToken ct = default)
        {
            if (HasWindowsContacts == false)
            {
                try
                {
                    // Same pattern as Outlook, using the locally created ContactManager instead of
                    // a work item service.
                    WindowsContacts = await GetContactsProcess(_windowsContactManager.GetContactsAsync());
                    if (WindowsContacts?.Any() == true)
                        HasWindowsContacts = true;
                }
                catch (OperationCanceledException ex)
                {
                    Debug.WriteLine($"Windows Contacts operation has been canceled bacause service was not logined.");
                    WindowsContacts = Enumerable.Empty<IContactItem>();
                }
                catch (Exception ex)
                {
                    WindowsContacts = Enumerable.Empty<IContactItem>();
                }
            }
        }

        /// <summary>
        /// Release Windows contacts
        /// </summary>
        public void ReleaseWindowsContacts()
        {
            if (HasWindowsContacts)
            {
                WindowsContacts = Enumerable.Empty<IContactItem>();
                HasWindowsContacts = false;
            }
        }

        #endregion

        #region Windows People

        /// <summary>
        /// The indicator that previously got Windows People contacts
        /// </summary>
        public bool HasWindowsPeople
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Get Windows People contacts
        /// </summary>
        /// <param name="ct">cancelation token</param>
        public async void GetWindowsPeopleContacts(CancellationToken ct = default(CancellationToken))
        {
            // Skipped entirely when the People manager could not be constructed.
            if (HasWindowsPeople == false && _windowsPeopleManager != null)
            {
                try
                {
                    // Unlike the other sources, a null result here has its own meaning and is
                    // handled below.
                    WindowsPeopleContacts = await GetContactsProcess(_windowsPeopleManager.GetContactsAsync());
                    // A null list, which GetContactsProcess returns for a null task or a null
                    // provider result, leads to a prompt offering Learn More, Open Settings and
                    // Cancel.
                    if (WindowsPeopleContacts == null)
                    {
                        var messageBox = _workItem.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(
                                GlobalStrings.WindowsPeople,
                                GlobalStrings.AllowAccessToPeopleContacts,
                                GlobalStrings.AllowAccessToPeopleContactsDetailed,
                                image: MessageBoxService.Image.PrivacyIcon,
                                leftToRightButtons: new MessageBoxService.ButtonInfo[]
                                {
                                    MessageBoxPredefinedButtonInfoFactory.CreateOpenUriButton(GlobalStrings.LearnMoreLargeEllipsis, LocationProvider.Current.LearnMoreConnectNoContactsURL),
                                    MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.OpenSettings),
                                    MessageBoxPredefinedButtonInfoFactory.CreateCancel()
                                },
                                defaultButton: MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.OpenSettings),
                                ownerHandle: FTMApplicationContext.Instance.MainForm.Handle);
                        // A dialog result of 1 opens the Windows contacts privacy settings page,
                        // where the user can grant access.
                        if (messageBox.ShowDialog() == 1)
                        {
                            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-contacts"));
                        }
                        // The flag stays false and the list stays null, so once access is granted
                        // a later call retries the fetch.
                        HasWindowsPeople = false;
                    }
                    else
                    {
                        // An empty but non-null list shows no prompt and also leaves the flag
                        // false.
                        if (WindowsPeopleContacts?.Any() == true)
                            HasWindowsPeople = true;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // Both catch blocks reset to an empty list without any debug output, leaving
                    // HasWindowsPeople false.
                    WindowsPeopleContacts = Enumerable.Empty<IContactItem>();
                }
                catch (Exception ex)
                {
                    WindowsPeopleContacts = Enumerable.Empty<IContactItem>();
                }
            }
        }

        /// <summary>
        /// Release Windows People contacts
        /// </summary>
        public void ReleaseWindowsPeopleContacts()
        {
            if (HasWindowsPeople)
            {
                // No manager call is made here; the cached list is dropped and the flag reset.
                WindowsPeopleContacts = Enumerable.Empty<IContactItem>();
                HasWindowsPeople = false;
            }
        }

        #endregion

        #region Outlook New
        /// <summary>
        /// The indicator that previously got Outlook New contacts
        /// </summary>
        public bool HasOutlookNewContacts
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Get Outlook contacts
        /// </summary>
        /// <param name="ct">cancelation token</param>
        public async void GetOutlookNewContacts(CancellationToken ct = default)
        {
            if (HasOutlookNewContacts == false)
            {
                try
                {
                    // Same fetch-and-flag pattern as the other sources, against the new Outlook
                    // service.
                    OutlookNewContacts = await GetContactsProcess(_outlookNewSrv.GetContactsAsync());
                    if (OutlookNewContacts?.Any() == true)
                        HasOutlookNewContacts = true;
                }
                catch (OperationCanceledException ex)
                {
                    Debug.WriteLine($"Outlook Contacts operation has been canceled bacause service was not logined.");
                    OutlookNewContacts = Enumerable.Empty<IContactItem>();
                }
                catch (Exception ex)
                {
                    OutlookNewContacts = Enumerable.Empty<IContactItem>();
                }
            }
        }

        /// <summary>
        /// Release Outlook contacts
        /// </summary>
        public void ReleaseOutlookNewContacts()
        {
            if (HasOutlookNewContacts)
            {
                // The logout makes the next GetOutlookNewContacts start from a signed-out service,
                // as with Google.
                _outlookNewSrv.Logout(CancellationToken.None);
                OutlookNewContacts = Enumerable.Empty<IContactItem>();
                HasOutlookNewContacts = false;
            }
        }

        public bool IsNewOutlookUsed
        {
            // False when the new Outlook service could not be resolved from the work item.
            get => _outlookNewSrv?.IsNewOutlookUsed() ?? false;
        }


        #endregion

        /// <summary>
        /// Runs getting contacts and processing functions
        /// </summary>
        private async System.Threading.Tasks.Task<IEnumerable<IContactItem>> GetContactsProcess(System.Threading.Tasks.Task<IEnumerable<IContactItem>> gettingContactsFunc)
        {
            // A null task returns null without raising either event, so the callers'
            // null-conditional checks cover this case.
            if (gettingContactsFunc == null)
                return null;

            // Raised before awaiting so listeners can show progress for the whole fetch.
            StartProcessing?.Invoke();
            try
            {
                // Exceptions from the provider task, including cancellation, pass to the calling
                // Get… method, which catches them.
                return await gettingContactsFunc;
            }
            finally
            {
                // In finally, so a failed or cancelled fetch still ends the processing state.
                StopProcessing?.Invoke();
            }
        }
    }
}
