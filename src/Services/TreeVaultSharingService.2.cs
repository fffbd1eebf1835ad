/*
 * Keeps a UI-bound guest list for a shared tree document in step with two sources: the guests
 * stored in the open database's settings, and the sharing info fetched from a cloud document
 * service. Refresh picks the cloud document by the watched original file's sync id and fetches its
 * sharing info. UpdateState then passes that info to UpdateGuestList, which merges stored guests
 * with cloud viewer statuses on the UI thread. Invitations and stop-sharing requests go through
 * that cloud document, and its completion event updates the stored guest statuses before it is
 * re-raised to subscribers. Opening the database or a change in file status leads to Refresh, and
 * closing the database or losing the file leads to ClearState, while the volatile flag mutes
 * file-status events during Refresh.
 */
namespace FTM.UI.Common.Services
{
    using FTM.Data;
    using FTM.Data.NextDB;
    using FTM.Data.NextDB.Managers;
    using FTM.Data.NextDB.Managers.Data;
    using FTM.Shared;
    using FTM.Shared.TreeVault;
    using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
    using Library;
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using MyFamily.Shared;
    using MyFamily.Shared.Interfaces;
    using global::Sync.SMK;
    using global::Sync.SMK.FTMCloud.Model;
    using global::Sync.SMK.Services.GeneralClient;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using static global::Sync.SMK.FTMCloud.Model.ViewerDocumentSharing;

    public class TreeVaultSharingService : ITreeVaultSharingService, MyFamily.Shared.Interfaces.ITreeVaultSharingBaseService
    {
        /// <summary>
        /// Set for the whole of Refresh so that status changes raised by its own existence check do
        /// not re-enter Refresh or ClearState. It is volatile so that a read on another thread sees
        /// the latest write.
        /// </summary>
        private volatile bool _suppresOriginalFileWatcherEvents;

        #region fields and constructor

        private readonly ICloudSyncService _cloudSyncService;
        private readonly WorkItem _workItem;

        /// <summary>
        /// Mutable backing list that Guests wraps read-only, so only this class adds or removes
        /// entries, and it does so inside EnsureUIThread.
        /// </summary>
        private readonly ObservableCollection<PersonViewModel> _guestsSource;

        private readonly FTM.Shared.TreeVault.IExistenceOriginalFileWatcher _existenceOriginalFileWatcher;
        /// <summary>
        /// Cloud document for the current original file's sync id. It is replaced only through
        /// UpdateDocumentCloudService, so its completion handler is attached at most once. While it
        /// is null, SendInvitation and StopSharing return false.
        /// </summary>
        private IDocumentCloudService _documentCloudService;
        /// <summary>
        /// Last converted sharing info. It is null after a not-found fetch, a failed fetch or a
        /// clear, and its Viewers supply the accepted or invited status for each guest.
        /// </summary>
        private FTM.Shared.TreeVault.SharedDocumentInfo? _sharedDocumentInfo;
        /// <summary>
        /// Fetched only when the server has no sharing info for the document and no owner is known
        /// yet. It gives UpdateState a fallback owner name.
        /// </summary>
        private WebUIUserProfileResponse _userProfile;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeVaultSharingService"/> class.
        /// </summary>
        /// <param name="workItem">A Mediator work item that represents the logical block of functionality to be performed.</param>
        public TreeVaultSharingService(WorkItem workItem)
        {
            // Guests is created before the work item check, so an instance built without a work
            // item still exposes an empty collection.
            _guestsSource = new();

            Guests = new(_guestsSource);

            _workItem = workItem;
            if (_workItem == null)
            {
                // Without a work item, no services are resolved and no watcher subscription is
                // made.
                return;
            }

            _cloudSyncService = _workItem.Services.Get<ICloudSyncService>();
            _existenceOriginalFileWatcher = _workItem.Services.Get<FTM.Shared.TreeVault.IExistenceOriginalFileWatcher>();

            _existenceOriginalFileWatcher.OriginalFileStatusChanged += ExistenceOriginalFileWatcher_OriginalFileStatusChanged;
        }

        /// <summary>
        /// On Exist, refreshes only when the open database is the watched original file and the
        /// cached cloud document has a different sync id. Undefined is ignored, and every other
        /// status clears all sharing state. The handler is async void, so exceptions are caught
        /// here and go no further.
        /// </summary>
        private async void ExistenceOriginalFileWatcher_OriginalFileStatusChanged(object sender, FTM.Shared.TreeVault.OriginalFileStatus e)
        {
            if (_suppresOriginalFileWatcherEvents)
                return;

            try
            {
                switch (e)
                {
                    case FTM.Shared.TreeVault.OriginalFileStatus.Exist:
                        var dataService = _workItem.Services.Get<IDataService>();
                        // The file names are compared without regard to case. The id check skips a
                        // repeat refresh, so if the cached document's Id already equals
                        // OriginalFileSyncId, Refresh is not called.
                        if (dataService is { } && dataService.FileName.Equals(_existenceOriginalFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase)
                            && _documentCloudService?.Id != _existenceOriginalFileWatcher.OriginalFileSyncId)
                        {
                            await Refresh();
                        }
                        break;
                    case FTM.Shared.TreeVault.OriginalFileStatus.Undefined:
                        break;
                    default:
                        ClearState();
                        break;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes sharing info when the opened database is the existing original file
        /// </summary>
        [EventSubscription("FtmDatabaseOpened", ThreadOption.UserInterface)]
        public async void OnDatabaseOpened(object sender, EventArgs e)
        {
            try
            {
                // Only an existing original file can lead to a refresh; any other status leaves
                // the current state as it is.
                if (_existenceOriginalFileWatcher.OriginalFileStatus != FTM.Shared.TreeVault.OriginalFileStatus.Exist)
                {
                    return;
                }

                var openedDataService = _workItem.Services.Get<IDataService>();
                bool isOriginalFile = openedDataService is { }
                    && openedDataService.FileName.Equals(_existenceOriginalFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase);

                // Same test as the watcher handler, so the database event and the Exist event for
                // one file cause at most one refresh once the document is cached.
                if (isOriginalFile && _documentCloudService?.Id != _existenceOriginalFileWatcher.OriginalFileSyncId)
                {
                    await Refresh();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears sharing info when the database is closing
        /// </summary>
        [EventSubscription("FtmDatabaseClosing", ThreadOption.UserInterface)]
        public void OnDatabaseClosing(object sender, EventArgs e)
        {
            // ClearState also detaches the completion handler from the cloud document by passing
            // null to UpdateDocumentCloudService.
            ClearState();
        }

        #endregion

        #region ITreeVaultSharingService implementation

        #region Properties

        /// <summary>
        /// Get roawable list of guests
        /// </summary>
        public ReadOnlyObservableCollection<PersonViewModel> Guests { get; private set; }

        /// <summary>
        /// Limit of guests which can be invited
        /// </summary>
        public int GuestsLimit { get; private set; }

        /// <summary>
        /// Get count of guests
        /// </summary>
        public int GuestCount => Guests.Count;

        /// <summary>
        /// Get count of guests with accepted invitations
        /// </summary>
        public int InvitationAcceptedGuestCount => Guests.Where(x => x.Status == FTM.Shared.TreeVault.ViewerDocument.StatusEnum.Accepted)?.Count() ?? 0;

        /// <summary>
        /// Get value indicates has any guest with invitation sent
        /// </summary>
        public bool HasGuestWithInvitationSent => Guests.Where(x => x.InvitationSent).Any();

        /// <summary>
        /// Raised when guest collection is changed
        /// </summary>
        public event EventHandler GuestCollectionChanged;

        /// <summary>
        /// Gets tree sharing info
        /// </summary>
        public FTM.UI.Common.TreeVaultInviteGuest.TreeInfoViewModel TreeInfo { get; private set; }

        /// <summary>
        /// Gets value indicates whether signed in account is a guest account
        /// </summary>
        public bool IsGuestAccount { get; private set; }

        /// <summary>
        /// Gets a value indicates whether can invite/uninvite guests.
        /// </summary>
        public bool CanInviteGuests { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sends invitations
        /// </summary>
        /// <param name="invitation">personalized invitation</param>
        /// <returns>true if success</returns>
        public async Task<bool> SendInvitation(PersonalizedInvitation invitation)
        {
            // Before a Refresh has found a cloud document, nothing is sent and the result is
            // false.
            if (invitation is null || _documentCloudService is null)
            {
                return false;
            }

            try
            {
                // The name comes from the watcher's DocumentInfo and may be null; it is then
                // formatted into the subject and passed to ShareDocument as it is.
                var treeName = _existenceOriginalFileWatcher.DocumentInfo?.DocName;

                if (string.IsNullOrEmpty(invitation.Title))
                {
                    // Writes the default subject into the caller's own invitation object.
                    invitation.Title = string.Format(FTM.Shared.GlobalStrings.SendInvitationEmail_DefaultSubjectFormat, treeName);
                }

                // True only means the request ended without an exception. Stored guest statuses
                // change later, in DocumentCloudService_SharingOperationCompleted.
                await _documentCloudService.ShareDocument(new List<PersonalizedInvitation> { invitation }, treeName);

                return true;
            }
            catch (Exception)
            {
                // Every exception becomes false, so the caller gets no detail.
                return false;
            }
        }

        /// <summary>
        /// Stop sharing for specified guests
        /// </summary>
        /// <param name="emails">guests emails</param>
        /// <returns>true if success</returns>
        public async Task<bool> StopSharing(params string[] emails)
        {
            if (_documentCloudService is null)
            {
                return false;
            }

            try
            {
                // With no emails the loop does nothing and the result is true. A null array throws
                // inside the try, so the result is false.
                foreach (var email in emails)
                {
                    if (string.IsNullOrEmpty(email))
                    {
                        continue;
                    }

                    // Calls run one after another. If one throws, the earlier ones have already
                    // run, the later ones are skipped, and the result is false. The document name
                    // here comes from the last fetched sharing info, not from the watcher as in
                    // SendInvitation.
                    await _documentCloudService.StopSharing(email, _sharedDocumentInfo?.DocName);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves the completion handler from the old cloud document to the one found for syncId. A
        /// null or empty id leaves no document selected.
        /// </summary>
        private void UpdateDocumentCloudService(string syncId)
        {
            // Returning early for the same id keeps the handler from being attached twice. When
            // there is no document and syncId is null, null equals null, so nothing changes.
            if (_documentCloudService?.Id == syncId)
            {
                return;
            }

            if (_documentCloudService != null)
            {
                _documentCloudService.SharingOperationCompleted -= DocumentCloudService_SharingOperationCompleted;
            }

            _documentCloudService = null;

            if (!string.IsNullOrEmpty(syncId))
            {
                _documentCloudService = _cloudSyncService.Documents?.GetDocument(syncId);

                if (_documentCloudService != null)
                {
                    _documentCloudService.SharingOperationCompleted += DocumentCloudService_SharingOperationCompleted;
                }
            }
        }

        private void DocumentCloudService_SharingOperationCompleted(object sender, TreeSharingOperationCompletedEventArgs e)
        {
            // Runs on the UI thread, because saving rebuilds the bound guest collection.
            EnsureUIThread(() =>
            {
                if (e.Success)
                {
                    FTM.Data.NextDB.Managers.Data.InvitedPersonInfo[] sentList = null;

                    if (e.Emails != null)
                    {
                        // Stored guests whose email is among the event's emails, compared without
                        // regard to case, are the ones affected.
                        sentList = LocalGuests.Where((i) => e.Emails.Contains(i.Email, StringComparer.OrdinalIgnoreCase)).ToArray();
                    }
                    else if (e.Operation == TreeSharingOperations.StopSharing)
                    {
                        // A StopSharing event without emails affects every stored guest.
                        sentList = LocalGuests.ToArray();
                    }

                    // sentList stays null when there are no emails and the operation is not
                    // StopSharing. The loop then runs zero times, and SaveGuests returns at once
                    // on null.
                    for (int i = 0; i < (sentList?.Length ?? 0); i++)
                    {
                        // Operations not listed here leave the matched statuses as they are, but
                        // those entries are still saved.
                        switch (e.Operation)
                        {
                            case TreeSharingOperations.SharePersonalizedInvitation:
                                sentList[i].Status = FTM.Data.NextDB.Managers.Data.InvitationStatus.InvitationSent;
                                break;
                            case TreeSharingOperations.StopSharingForGuests:
                            case TreeSharingOperations.StopSharing:
                                sentList[i].Status = FTM.Data.NextDB.Managers.Data.InvitationStatus.None;
                                break;
                        }
                    }

                    SaveGuests(sentList);
                }

                // Forwarded on failure too, so subscribers see every outcome.
                SharingOperationCompleted?.Invoke(this, e);
            });
        }

        /// <summary>
        /// Get value indicates has any local guest
        /// </summary>
        public bool HasLocalGuests => LocalGuests?.Any() == true;

        /// <summary>
        /// Stored guest list in the open database's settings. When no settings can be reached, the
        /// getter returns a new empty list and the setter does nothing. Edits are written by
        /// assigning the list back, as SaveGuests and RemoveGuests do.
        /// </summary>
        private IList<FTM.Data.NextDB.Managers.Data.InvitedPersonInfo> LocalGuests
        {
            get
            {
                var invitedGuests = (_workItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbSettingsManager?.TreeVaultInvitedGuests;
                return invitedGuests ?? new List<FTM.Data.NextDB.Managers.Data.InvitedPersonInfo>();
            }
            set
            {
                if ((_workItem.Services.Get<IDataService>() as DataManager) is var dm && dm?.NextDB?.DbSettingsManager is { })
                {
                    dm.NextDB.DbSettingsManager.TreeVaultInvitedGuests = value;
                }
            }
        }

        /// <summary>
        /// Inserts or updates stored guests, matching on email without regard to case plus
        /// PersonID. Then it writes the list back and rebuilds Guests.
        /// </summary>
        private void SaveGuests(IEnumerable<FTM.Data.NextDB.Managers.Data.InvitedPersonInfo> persons)
        {
            if (persons is null || !persons.Any())
            {
                return;
            }

            var localGuests = LocalGuests;

            foreach (var p in persons)
            {
                // An entry with a null email never matches, so guests without an email are always
                // appended rather than updated.
                int index = localGuests.FindIndex(g => (g.Email?.Equals(p.Email, StringComparison.OrdinalIgnoreCase) ?? false) && g.PersonID == p.PersonID);
                // A hidden guest whose status is None is dropped instead of stored, for example a
                // removed guest whose sharing has been stopped.
                if (p.Hidden && p.Status == FTM.Data.NextDB.Managers.Data.InvitationStatus.None)
                {
                    if (index >= 0)
                        localGuests.RemoveAt(index);

                    continue;
                }

                if (index < 0)
                {
                    localGuests.Add(p);
                }
                else
                {
                    localGuests[index] = p;
                }
            }

            LocalGuests = localGuests;

            UpdateGuestList();
        }

        /// <summary>
        /// Saves guest which place a part of invitation
        /// </summary>
        /// <param name="persons">sent persons</param>
        public void SaveGuests(IEnumerable<PersonViewModel> persons)
        {
            if (persons is null || !persons.Any())
            {
                return;
            }

            // A missing PersonId becomes 0, and every new entry starts with status None.
            var invitedPersons = persons.Select(p => new FTM.Data.NextDB.Managers.Data.InvitedPersonInfo
            {
                PersonID = p.PersonId.GetValueOrDefault(),
                PersonName = p.PersonName,
                BirthDate = p.PersonBirthdate as MyFamily.Shared.Date,
                Email = p.PersonEmail,
                Status = FTM.Data.NextDB.Managers.Data.InvitationStatus.None,
            });

            SaveGuests(invitedPersons);
        }

        /// <summary>
        /// Removes/hide specified guests
        /// </summary>
        /// <param name="guests">guests which should be removed</param>
        public void RemoveGuests(IEnumerable<PersonViewModel> guests)
        {
            if (guests is null || !guests.Any())
            {
                return;
            }

            // Rebuilds the stored list instead of editing it in place, so entries can be left out.
            List<FTM.Data.NextDB.Managers.Data.InvitedPersonInfo> modified = new();
            foreach (var p in LocalGuests)
            {
                var person = p;
                if (guests.Any(g => g.Equals(person.Email) && g.PersonId.GetValueOrDefault() == person.PersonID))
                {
                    // Matching guests are marked hidden, not deleted, at first.
                    person.Hidden = true;
                }

                // Hidden entries stay stored only while their status is not None, so a hidden
                // guest with a sent invitation is kept until sharing is stopped.
                if (!person.Hidden || person.Status != FTM.Data.NextDB.Managers.Data.InvitationStatus.None)
                {
                    modified.Add(person);
                }
            }

            LocalGuests = modified;

            UpdateGuestList();
        }

        /// <summary>
        /// Gets value indicates whether the specified email exists in guest collection
        /// </summary>
        /// <param name="email">email to check existence</param>
        /// <returns>true if specified email exist</returns>
        public bool ContainsGuest(string email)
        {
            return Guests.Any(g => g.Equals(email));
        }

        /// <summary>
        /// Refreshes all info
        /// </summary>
        /// <returns>task</returns>
        public async Task Refresh()
        {
            try
            {
                // Set before the existence check so that the status events it raises are ignored.
                _suppresOriginalFileWatcherEvents = true;

                // Waits for any check in progress so that OriginalFileSyncId is current before the
                // document is chosen.
                if (_existenceOriginalFileWatcher.IsCheckInProgress)
                {
                    await _existenceOriginalFileWatcher.CheckExistenceImmediately();
                }

                UpdateDocumentCloudService(_existenceOriginalFileWatcher.OriginalFileSyncId);

                if (string.IsNullOrEmpty(_existenceOriginalFileWatcher.OriginalFileSyncId) || _documentCloudService is null)
                {
                    // The finally block still clears the suppression flag on this early return.
                    return;
                }

                // 1 marks a not-found response, which is handled after the try.
                int step = 0;

                try
                {
                    var sdir = await _documentCloudService.GetDocumentSharingInfoAsync(TimeSpan.Zero, CancellationToken.None);
                    var sharedDocumentInfo = SDIConvert(sdir);
                    UpdateState(sharedDocumentInfo);
                }
                catch (HttpApiException ex) when (ex.ErrorCode == (int)HttpStatusCode.NotFound) { step = 1; }
                catch { ClearState(); }

                if (step == 1)
                {
                    //if this device doesn't have any information about this TV for this user, because TV is created on another device.
                    if (TreeInfo?.Owner is null)
                    {
                        // Fetched only when no owner is known, so UpdateState can show the
                        // signed-in user's name as owner.
                        _userProfile = await _cloudSyncService.GetUserProfileService()?.GetProfileAsync();
                    }

                    // Null sharing info means no viewers, so every guest falls back to
                    // NotAccepted.
                    UpdateState(null);
                }
            }
            finally
            {
                // Always resets the flag, including after an early return or an exception.
                _suppresOriginalFileWatcherEvents = false;
            }
        }

        /// <summary>
        /// Needs a signed-in user and the watcher's DocumentInfo, and clears everything if either
        /// is missing. TreeInfo is rebuilt on each call, so Owner is set again from the sharing
        /// info or the cached profile.
        /// </summary>
        private void UpdateState(FTM.Shared.TreeVault.SharedDocumentInfo? sharedDocumentInfo)
        {
            if (!_cloudSyncService.IsLoggedIn)
            {
                ClearState();
                return;
            }

            try
            {
                if (_existenceOriginalFileWatcher.DocumentInfo is { } di)
                {
                    TreeInfo = new FTM.UI.Common.TreeVaultInviteGuest.TreeInfoViewModel(_cloudSyncService.UserEmail, di);
                }
                else
                {
                    ClearState();
                    return;
                }

                var userProfile = _cloudSyncService.GetUserProfileService();
                if (userProfile is { })
                {
                    // A null IsExpired counts as not expired, and a null limit becomes 0.
                    CanInviteGuests = userProfile.IsExpired != true;
                    GuestsLimit = userProfile.LimitToInviteGuests ?? 0;

                    bool isGuestAccount = userProfile.IsGuestAccount == true;
                    // GuestCollectionChanged is raised when the guest-account flag flips, so views
                    // re-read even if the guests did not change.
                    if (IsGuestAccount != isGuestAccount)
                    {
                        IsGuestAccount = isGuestAccount;
                        GuestCollectionChanged?.Invoke(this, EventArgs.Empty);
                    }
                }

                _sharedDocumentInfo = sharedDocumentInfo;

                if (TreeInfo != null)
                {
                    // The server's owner name comes first. Otherwise the cached profile gives
                    // first and last name joined by one space, so "A" and "B" give "A B".
                    if (!string.IsNullOrEmpty(sharedDocumentInfo?.OwnerName))
                    {
                        TreeInfo.Owner = sharedDocumentInfo.Value.OwnerName;
                    }
                    else if (_userProfile is not null)
                    {
                        //if this device doesn't have any information about this TV for this user, because TV is created on another device.
                        TreeInfo.Owner = _userProfile.FirstName + " " + _userProfile.LastName;
                    }
                }

                // Runs even when no profile service exists, so the list still reflects the new
                // sharing info.
                UpdateGuestList();
            }
            catch (Exception)
            { }
        }

        private void UpdateGuestList()
        {
            // The data manager, viewers and stored guests are captured before the switch to the UI
            // thread.
            var dataManager = _workItem.Services.Get<IDataService>() as DataManager;
            var viewers = _sharedDocumentInfo?.Viewers ?? Enumerable.Empty<FTM.Shared.TreeVault.ViewerDocument>();
            var cmp = StringComparison.OrdinalIgnoreCase;
            var guests = LocalGuests;
            EnsureUIThread(() =>
            {
                //Delete not existing guests
                foreach (var person in _guestsSource.Where(g => !guests.Any(i => i.Email?.Equals(g.PersonEmail, cmp) ?? false)).ToArray())
                {
                    _guestsSource.Remove(person);
                }

                foreach (var guest in guests)
                {
                    var modelGuest = viewers.FirstOrDefault(i => i.Email.Equals(guest.Email, cmp));
                    // A view model matches a stored guest on PersonID plus email, and two null
                    // emails count as equal.
                    var person = _guestsSource.FirstOrDefault(i => i.PersonId.GetValueOrDefault() == guest.PersonID
                        && ((i.PersonEmail == null && guest.Email == null) || (i.PersonEmail?.Equals(guest.Email, cmp) ?? false)));

                    // New view models are built from the database person when PersonID is nonzero,
                    // or from no person when it is 0.
                    person ??= new(guest.PersonID != 0 ? dataManager.People.Get((MyFamily.Shared.Interfaces.PersonID)(int)guest.PersonID) : null);

                    person.PersonName = guest.PersonName;
                    person.PersonEmail = guest.Email;
                    person.PersonBirthdate = guest.BirthDate;
                    // InvitationSent comes from the stored status, while Status comes from the
                    // cloud viewers, so the two can differ.
                    person.InvitationSent = guest.Status == FTM.Data.NextDB.Managers.Data.InvitationStatus.InvitationSent;

                    // A null viewer status falls back to NotAccepted.
                    person.Status = modelGuest.Status ?? FTM.Shared.TreeVault.ViewerDocument.StatusEnum.NotAccepted;
                    person.Hidden = guest.Hidden;

                    if (!_guestsSource.Contains(person))
                    {
                        _guestsSource.Add(person);
                    }
                }

                GuestCollectionChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Resets in-memory sharing state and deselects the cloud document. Guests stored in the
        /// database are left as they are.
        /// </summary>
        private void ClearState()
        {
            _sharedDocumentInfo = null;
            _userProfile = null;

            TreeInfo = null;
            IsGuestAccount = false;
            CanInviteGuests = false;

            UpdateDocumentCloudService(null);

            // The bound collection is cleared on the UI thread, like every other change to it.
            EnsureUIThread(() =>
            {
                _guestsSource.Clear();
                GuestCollectionChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Runs the action synchronously through the main form's Invoke when called off its thread.
        /// Otherwise it runs inline, which includes the case where there is no main form.
        /// </summary>
        private void EnsureUIThread(Action action)
        {
            if (FTM.Shared.FTMApplicationContext.Instance?.MainForm?.InvokeRequired == true)
            {
                FTM.Shared.FTMApplicationContext.Instance.MainForm.Invoke(action);
            }
            else
            {
                action();
            }
        }

        #endregion

        #region service conversion

        /// <summary>
        /// Converts the service response into the shared struct; a null response gives null.
        /// </summary>
        private FTM.Shared.TreeVault.SharedDocumentInfo? SDIConvert(SharedDocumentInfoResponse sdir)
        {
            return sdir is null ? null : new FTM.Shared.TreeVault.SharedDocumentInfo(sdir.SyncId, sdir.DocName, sdir.ModifyDate,
                sdir.CreationDate, sdir.OwnerName, VDIConvert(sdir.Viewers));
        }

        /// <summary>
        /// A null viewer list gives null. Accepted maps to Accepted only when the Accepted flag is
        /// Yes, so Accepted with any other flag becomes NotAccepted, and every status other than
        /// Accepted or Invited also becomes NotAccepted.
        /// </summary>
        private List<FTM.Shared.TreeVault.ViewerDocument> VDIConvert(List<ViewerDocumentSharing> sdir)
        {
            return sdir?.Select(item =>
            {
                return new FTM.Shared.TreeVault.ViewerDocument(item.Email, item.Alias, item.Status switch
                {
                    StatusEnum.Accepted when item.Accepted == AcceptedEnum.Yes => FTM.Shared.TreeVault.ViewerDocument.StatusEnum.Accepted,
                    StatusEnum.Invited => FTM.Shared.TreeVault.ViewerDocument.StatusEnum.Invited,
                    _ => FTM.Shared.TreeVault.ViewerDocument.StatusEnum.NotAccepted
                });
            }).ToList();
        }

        #endregion

        #region Managing guests

        /// <summary>
        /// Clear all guests
        /// </summary>
        /// <param name="isSameOwner">flag against invitation sent by another user</param>
        /// <param name="isRelinkMode">flag whether current operation mode is relink</param>
        public void ResetGuestsList(bool isSameOwner, bool isRelinkMode = false)
        {
            // For the same owner outside relink mode, stored guests are kept but copied with
            // status None. In relink mode they stay unchanged. For a different owner, all stored
            // guests are removed. Guests is not rebuilt here, so the view changes only at the next
            // update.
            if (isSameOwner)
            {
                if (!isRelinkMode)
                {
                    //if relink mode - guests saved from old TreeVault info
                    LocalGuests = LocalGuests.Select(x => new FTM.Data.NextDB.Managers.Data.InvitedPersonInfo()
                    {
                        BirthDate = x.BirthDate,
                        Email = x.Email,
                        Hidden = x.Hidden,
                        PersonID = x.PersonID,
                        PersonName = x.PersonName,
                        Status = FTM.Data.NextDB.Managers.Data.InvitationStatus.None
                    }).ToList();
                }
            }
            else
            {
                LocalGuests = new List<FTM.Data.NextDB.Managers.Data.InvitedPersonInfo>();
            }
        }
        #endregion

        /// <summary>
        /// Raised after sharing operation
        /// </summary>
        public event EventHandler<global::Sync.SMK.TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;
        #endregion

        /// <summary>
        /// Update the last action settings of the connected workspace when the data is opened
        /// </summary>
        /// <param name="currentLivingPersonsList">Living persons list from the current model</param>
        public void UpdateConnectWorkspaceLastActionSettings(IEnumerable<int> currentLivingPersonsList)
        {
            // Settings come from the open DataManager's database; without them nothing is stored.
            var persistentSettings = (_workItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbSettingsManager;

            if (persistentSettings != null)
            {
                // SequenceEqual checks order, so a stored [1,2] and a current [2,1] differ and the
                // list is rewritten. A null stored list is always replaced.
                if (persistentSettings.ConnectWorkspaceLastLivingPersonsList == null
                    || !persistentSettings.ConnectWorkspaceLastLivingPersonsList.SequenceEqual(currentLivingPersonsList))
                {
                    persistentSettings.ConnectWorkspaceLastLivingPersonsList = currentLivingPersonsList.ToArray();
                }
            }
        }
    }
}
