/*
 * Keeps the local guest contacts of an open family tree in step with the cloud sharing state of
 * its uploaded copy, and exposes them as a read-only observable list of person view models.
 * Database, undo, file-watcher, cloud-reporter and polling-timer events lead to Refresh and
 * RefreshImpl, which bind the document cloud service for the watcher's sync id and fetch sharing
 * info and the user profile. RefreshImpl hands that info to UpdateState, which calls
 * UpdateGuestList. UpdateGuestList reconciles server viewers with the contact and contact-detail
 * tables, then rebuilds the bound rows on the UI thread through EnsureUIThread. Guest edits,
 * imports and removals write contact records and then call UpdateGuestList. The cloud state kept
 * in _sharedDocumentInfo, _userProfile, TreeInfo and _documentCloudService is dropped together by
 * ClearState.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

using GoogleContacts;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;

using MyFamily.Shared;
using MyFamily.Shared.Contacts;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

using OutlookContacts;
using OutlookNewContacts;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;

using WindowsContacts;

using WinPeopleContacts;

using Date = MyFamily.Shared.Date;

using FTM.Data;
using FTM.Data.Commands;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Guests;
using FTM.Data.DB;
using FTM.Data.NextDB.Managers;
using FTM.Data.NextDB.Managers.Data;
using FTM.Data.NextDB.Managers.Extended;
using FTM.Data.NextDB.Objects;
using FTM.Services.CommonUI;
using FTM.Shared;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Services;
using FTM.Shared.Tasks;
using FTM.Shared.TreeVault;
using FTM.UI.Collections;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;

using ViewerDocument = FTM.Shared.TreeVault.ViewerDocument;
using System.Drawing;
using System.Windows.Media;
using FTM.UI.Common.TreeVaultInviteGuest;

namespace FTM.UI.Common.Services
{
  /// <summary>
  /// Implements both sharing interfaces over one WorkItem. The tree-specific managers (contacts,
  /// details, people, settings) are looked up from the work item's IDataService on each use, so
  /// calls made while no DataManager is registered see null managers and mostly return early.
  /// </summary>
  public class TreeVaultSharingService : ITreeVaultSharingService, ITreeVaultSharingBaseService
  {
    #region Constructor
    /// <summary>
    /// With a null work item, only the collections and the refresh queue are created. No services
    /// are resolved and no events are subscribed, so such an instance is usable only through
    /// members that do not touch the cloud service or the file watcher.
    /// </summary>
    public TreeVaultSharingService(WorkItem workItem)
    {
      _guestsSource = new WpfObservableRangeCollection<PersonViewModel>();
      _userProfile = null;
      // Guests wraps _guestsSource, so only this class adds or removes rows while consumers
      // observe each change.
      Guests = new ReadOnlyObservableCollection<PersonViewModel>(_guestsSource);
      _workItem = workItem;
      // Every refresh goes through this one queue; see Refresh for the two ways it is entered.
      _refreshQueue = new OneByOneTaskContinuation(null);

      if (_workItem == null)
      {
        return;
      }

      _cloudSyncService = _workItem.Services.Get<ICloudSyncService>();
      _existenceOriginalFileWatcher = _workItem.Services.Get<IExistenceOriginalFileWatcher>();
      _existenceOriginalFileWatcher.OriginalFileStatusChanged += ExistenceOriginalFileWatcher_OriginalFileStatusChanged;
      _existenceOriginalFileWatcher.TreeOnServerIsChanged += _ExistenceOriginalFileWatcher_TreeOnServerIsChanged;
      // Tracking service removal lets the cached id lists be reset and the person and fact Saved
      // handlers be detached when the data service goes away; ServicesAdded attaches those
      // handlers for a data service added later.
      _workItem.Services.Removed += ServicesOnRemoved;
      _workItem.Services.Added += ServicesAdded;
      // Needs _cloudSyncService, so it must stay after the service lookup above. It subscribes to
      // the cloud state reporter and may start the polling timer at once.
      InitSyncingSharedInfo();

      // Created before UpdateGuestList, whose reconciliation path parses viewer aliases with it;
      // the SaveGuests paths and UpdateTreeOwnerImpl also parse names through it.
      _nameAuthority = new NameAuthority();
      _nameAuthority.ParseFailure += delegate
      {
      };

      // _pvm comes from a field initializer, which runs before this constructor body, so the owner
      // row can already be updated here.
      UpdateOwnerWithPersonId(YourselfPersonId);

      UpdateGuestList();
    }

    /// <summary>
    /// Rebuilds TreeInfo from the watcher's current DocumentInfo and the signed-in email. When
    /// there is no document info it returns false and leaves TreeInfo as it was. Each success
    /// creates a new view model, which the TreeInfo setter reports through
    /// TreeInfoViewModelUpdated.
    /// </summary>
    private bool CanUpdateTreeInfo()
    {
      DocumentInfo? docinfo = _existenceOriginalFileWatcher.DocumentInfo;
      if (!docinfo.HasValue)
      {
        return false;
      }

      TreeInfo = new TreeInfoViewModel(_cloudSyncService.UserEmail, docinfo.Value);
      return true;
    }

    /// <summary>
    /// The event tuple is not inspected. CanUpdateTreeInfo rebuilds the tree info as a side effect,
    /// and all sharing state is dropped only when the watcher no longer has document info.
    /// </summary>
    private void _ExistenceOriginalFileWatcher_TreeOnServerIsChanged(object sender, (string ExistingId, string CurrentId) e)
    {
      if (!CanUpdateTreeInfo())
      {
        ClearState();
      }
    }

    /// <summary>
    /// async void handler: exceptions must not escape to the caller's thread, which is why the
    /// whole body sits in a catch-all.
    /// </summary>
    private async void ExistenceOriginalFileWatcher_OriginalFileStatusChanged(object sender, OriginalFileStatus e)
    {
      try
      {
        if (e == OriginalFileStatus.Exists)
        {
          IDataService ids = _workItem.Services.Get<IDataService>();
          // A forced refresh runs only when the uploaded original is the file open now and the
          // bound document service is missing or belongs to a different sync id. For example, an
          // open original whose service already has the watcher's sync id triggers nothing.
          if (ids != null && ids.FileName.Equals(_existenceOriginalFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase))
          {
            if (_documentCloudService == null || _documentCloudService.Id != _existenceOriginalFileWatcher.OriginalFileSyncId)
            {
              await this.Refresh(true);
            }
          }
        }
        else if (e != OriginalFileStatus.NotSet)
        {
          // ensure we do not catch exception that we throw - we catch exceptions on UI SyncThread
          await Task.Yield();

          // The status is read again after yielding because it may have changed meanwhile; state
          // is cleared only if it is still neither NotSet nor Exists.
          OriginalFileStatus currentstatus = _existenceOriginalFileWatcher.OriginalFileStatus;
          if (currentstatus != OriginalFileStatus.NotSet && currentstatus != OriginalFileStatus.Exists)
          {
            ClearState();
          }
        }
      }
      catch (Exception)
      {
        // we are on SyncThread, and must NOT interrupt it with Exceptions, so swallow
      }
    }
    #endregion

    #region Private Members
    /// <summary>
    /// Compares, ignoring case, the path of the open database file with the uploaded original's
    /// path. The result is false whenever any link in the chain is null.
    /// </summary>
    public bool IsOriginalUploadedTVFileOpenNow => _workItem?.Services?.Get<IDataService>()?.FileName?.Equals(_existenceOriginalFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase) ?? false;

    public ReadOnlyObservableCollection<PersonViewModel> Guests { get; private set; }

    /// <summary>
    /// Runs on the UI thread through the event broker. The guest list and owner row are rebuilt
    /// from the newly opened database first. A cloud refresh follows only when the open file is the
    /// uploaded original and the bound service has a different sync id, and it takes the non-forced
    /// Refresh path.
    /// </summary>
    [EventSubscription("FtmDatabaseOpened", ThreadOption.UserInterface)]
    public async void OnDatabaseOpened(object sender, EventArgs e)
    {
      try
      {
        MakeMigrationFromSetting();
        UpdateGuestList();
        UpdateOwnerWithPersonId(YourselfPersonId);

        if (_existenceOriginalFileWatcher.OriginalFileStatus == OriginalFileStatus.Exists)
        {
          IDataService ids = _workItem.Services.Get<IDataService>();
          if (ids != null && ids.FileName.Equals(_existenceOriginalFileWatcher.OriginalFilePath, StringComparison.OrdinalIgnoreCase))
          {
            if (_documentCloudService?.Id != _existenceOriginalFileWatcher.OriginalFileSyncId)
            {
              await this.Refresh(false);
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    #region Methods

    [EventSubscription("FtmDatabaseClosing", ThreadOption.UserInterface)]
    public void OnDatabaseClosing(object sender, EventArgs e)
    {
      // ClearState runs first and drops the cloud state. The rows are then emptied and the owner
      // row is unlinked (id 0) on the UI thread.
      ClearState();
      EnsureUIThread(() =>
      {
        _guestsSource.Clear();
        GuestCollectionChanged?.Invoke(this, EventArgs.Empty);

        UpdateOwnerWithPersonId(0);
      });
    }

    public event Action<long> PersonDeleted;

    [EventSubscription("PersonDeleted", ThreadOption.UserInterface)]
    public void OnPersonDeleted(object sender, EventArgs e)
    {
      // Only EventArgs<PersonData> payloads are handled. The deleted id is checked against the
      // stored yourself person before PersonDeleted is raised. A missing ID becomes PersonID.None
      // cast to int, then widened to long for subscribers.
      if (e is EventArgs<PersonData> eventArgs)
      {
        UpdateYourSelfFromTreeChanges((int)(eventArgs?.Data?.ID ?? PersonID.None));
        PersonDeleted?.Invoke((long)(int)(eventArgs?.Data?.ID ?? PersonID.None));
      }
    }

    public event Action UndoRedoApply;

    [EventSubscription("UndoChanges", ThreadOption.UserInterface)]
    [EventSubscription("RedoChanges", ThreadOption.UserInterface)]
    [EventSubscription("RollbackChanges", ThreadOption.UserInterface)]
    public async void OnUndoRedoRollbackChanges(object sender, EventArgs e)
    {
      // The living-or-email id caches are cleared first, so they are reloaded from the restored
      // data on the next request.
      ResetLivingPeopleIDs();
      try
      {
        // Refresh failures are swallowed so the two notifications below are raised in every case.
        await this.Refresh(false);
      }
      catch (OperationCanceledException)
      {
        // ignored
      }
      catch (Exception)
      {
        // ignored
      }

      UpdateLastLivingPerson();
    }

    [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
    public void OnGlobalRefresh(object sender, EventArgs e)
    {
      UpdateOwnerWithPersonId(YourselfPersonId);
      UpdateLastLivingPerson();
    }

    /// <summary>
    /// Raises YourselfPersonIdChanged and then UndoRedoApply, in that order, without checking
    /// whether the yourself id actually changed.
    /// </summary>
    private void UpdateLastLivingPerson()
    {
      YourselfPersonIdChanged?.Invoke();
      UndoRedoApply?.Invoke();
    }

    /// <summary>
    /// Raises YourselfPersonIdChanged only when the id equals DbSettingsManager.YourselfPerson.
    /// Without a data manager the comparison is against PersonID.None, so an id of PersonID.None,
    /// which OnPersonDeleted passes for a missing ID, also raises it. Exceptions are swallowed.
    /// </summary>
    private void UpdateYourSelfFromTreeChanges(int personID)
    {
      try
      {
        DataManager dataManager = _workItem?.Services?.Get<IDataService>() as DataManager;
        if (personID == (dataManager?.NextDB?.DbSettingsManager?.YourselfPerson ?? (int)PersonID.None))
        {
          YourselfPersonIdChanged?.Invoke();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns false when there is no invitation or no bound document service. An empty title is
    /// filled from the default subject format with the watcher's document name, which changes the
    /// caller's invitation object. The share call gets a token that can never be cancelled. Its
    /// result is traced and returned, and any exception gives false.
    /// </summary>
    public async Task<bool> SendInvitation(PersonalizedInvitation invitation)
    {
      if (invitation == null || _documentCloudService == null)
      {
        return false;
      }

      try
      {
        string docname = _existenceOriginalFileWatcher.DocumentInfo?.DocName;

        if (string.IsNullOrEmpty(invitation.Title))
        {
          invitation.Title = string.Format(GlobalStrings.SendInvitationEmail_DefaultSubjectFormat, docname);
        }

        bool result = await _documentCloudService.ShareDocument(new List<PersonalizedInvitation>() { invitation }, docname, new CancellationToken());

        Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, EventId.MVC_TreeVaultSync, result ? "TVSync.GuestInvited" : "TVSync.GuestInviteError");

        return result;
      }
      catch (Exception)
      {
      }

      return false;
    }

    /// <summary>
    /// Asks the server to stop sharing with all viewers, using the document name from the last
    /// fetched sharing info (null if there is none). A refresh follows only on success, and an
    /// exception from the call or from that refresh makes the result false.
    /// </summary>
    public async Task<bool> StopSharingAll()
    {
      if (_documentCloudService == null)
      {
        return false;
      }

      bool isSuccess;
      try
      {
        isSuccess = await _documentCloudService.StopSharingWithEveryone(_sharedDocumentInfo?.DocName, new CancellationToken());

        if (isSuccess)
        {
          await Refresh();
        }
      }
      catch (Exception)
      {
        isSuccess = false;
      }

      return isSuccess;
    }

    public async Task<bool> StopSharing(params string[] emails)
    {
      if (_documentCloudService == null)
      {
        return false;
      }

      bool isSuccess = true;

      foreach (string email in emails)
      {
        if (!string.IsNullOrEmpty(email))
        {
          try
          {
            await _documentCloudService.StopSharing(email, _sharedDocumentInfo?.DocName, new CancellationToken());
          }
          catch (Exception)
          {
            isSuccess = false;
          }
        }
      }

      await this.Refresh();

      return isSuccess;
    }

    /// <summary>
    /// async void wrapper used by UpdateGuestList: the caller cannot await it and continues at its
    /// first await, and all exceptions are swallowed here.
    /// </summary>
    private async void ProcessReStopSharingForHidden(ICollection<string> emailSourcesToStop)
    {
      try
      {
        await StopSharing(emailSourcesToStop.ToArray());
      }
      catch
      {
      }
    }

    #endregion

    #region Document cloud service

    public event EventHandler DocumentCloudServiceUpdated;

    /// <summary>
    /// Binds _documentCloudService to the given sync id. Equal ids return early with no event,
    /// including null against null, so clearing an already empty binding is silent. Otherwise the
    /// old service's handler is detached, a service is looked up for a non-empty id, and
    /// DocumentCloudServiceUpdated is raised even when that lookup gives null.
    /// </summary>
    private void UpdateDocumentCloudService(string syncId)
    {
      if (_documentCloudService?.Id == syncId)
      {
        return;
      }

      if (_documentCloudService != null)
      {
        _documentCloudService.SharingOperationCompleted -= DocumentCloudService_SharingOperationCompleted;
        _documentCloudService = null;
      }

      if (!string.IsNullOrEmpty(syncId))
      {
        _documentCloudService = _cloudSyncService.Documents?.GetDocument(syncId);

        if (_documentCloudService != null)
        {
          _documentCloudService.SharingOperationCompleted += DocumentCloudService_SharingOperationCompleted;
        }
      }

      DocumentCloudServiceUpdated?.Invoke(this, EventArgs.Empty);
    }

    private void DocumentCloudService_SharingOperationCompleted(object sender, TreeSharingOperationCompletedEventArgs e)
    {
      // The whole body runs on the UI thread. SharingOperationCompleted is raised again for every
      // operation, successful or not, but local data changes only on success.
      this.EnsureUIThread(() =>
      {
        if (e.Success)
        {
          // Optimistically updates status for added/deleted contacts
          var contactManager = this.ContactManager;
          if (contactManager != null)
          {
            // Invite marks the event's emails Invited and Remove marks them NotInvited; RemoveAll
            // resets each contact through StopSharingAll. Other operations change nothing locally.
            switch (e.Operation)
            {
              case TreeSharingOperations.Invite:
              case TreeSharingOperations.Remove:
                contactManager.SetInvitedStatusForEmails(e.Emails, e.Operation == TreeSharingOperations.Invite ? InvitationStatus.Invited : InvitationStatus.NotInvited);
                break;

              case TreeSharingOperations.RemoveAll:
                contactManager.StopSharingAll();
                break;
            }
          }

          // Might be processing state change for outdated SharedDocumentInfo via requests
          var emailsDoc = _sharedDocumentInfo?.Viewers?.Select(a => a.Email) ?? Enumerable.Empty<string>();
          // The HashSet uses the default comparer, so the viewer emails match the event's emails
          // case-sensitively.
          HashSet<string> sharedEmails = new HashSet<string>(emailsDoc);

          bool sharingEnded = false;
          if (e.Emails.Any(a => sharedEmails.Contains(a)) || (_sharedDocumentInfo?.HaveGuests ?? true) == false && e.Emails.Any())
          {
            _sharedDocumentInfo = null;
            sharingEnded = true;
          }          

          // The rows are rebuilt from local contacts after the status changes above, whether or
          // not the cached info was dropped.
          this.UpdateGuestList();
          if (sharingEnded)
          {
            this.SharedDocumentInfoUpdated?.Invoke(this, _sharedDocumentInfo);
          }
        }

        this.SharingOperationCompleted?.Invoke(this, e);
      });
    }

    public event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;

    #endregion

    #region Guest Contact Management

    /// <summary>
    /// Resolved anew on each access from the current data service; null when that service is not a
    /// DataManager or has no NextDB.
    /// </summary>
    public IDbContactManager ContactManager => (_workItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbContactManager;
    public IDbContactDetailManager ContactDetailManager => (_workItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbContactDetailManager;

    /// <inheritdoc />
    public string LoadInvitationData(long contactDetailRecordId) => (ContactDetailManager.GetDataObject((int)contactDetailRecordId) as IDbContactDetail)?.InvitationData;

    /// <inheritdoc />
    public void SaveInvitationData(long contactDetailRecordId, string invitationData)
    {
      // Does nothing when the id does not resolve to a contact detail. The long record id is cast
      // to int for the lookup.
      if (ContactDetailManager.GetDataObject((int)contactDetailRecordId) is IDbContactDetail detail)
      {
        detail.InvitationData = invitationData;
        detail.Save();
      }
    }

    public bool HasLocalGuests => ContactManager?.HasAnyRecords() ?? false;

    /// <summary>
    /// Builds a new set on each get from the non-empty Sms invitation sources, so callers can add
    /// to it without touching stored data.
    /// </summary>
    public HashSet<string> GuestPhones
    {
      get
      {
        var contactManager = ContactManager;
        return new HashSet<string>(contactManager?.GetInvitationSources(InvitationSourcesType.Sms)
          ?.Where(x => !string.IsNullOrEmpty(x.Item1))?.Select(x => x.Item1) ?? Enumerable.Empty<string>());
      }
    }

    public IEnumerable<string> GetGuestPhones(PersonViewModel guest)
    {
      // Empty for a guest without a group id or when there is no contact manager; otherwise the
      // Sms sources for the guest's group, with null passed as the status argument.
      if (string.IsNullOrWhiteSpace(guest?.GuestId) || ContactManager == null)
      {
        return Enumerable.Empty<string>();
      }

      return ContactManager.GetInvitationSourcesByGroupAndStatus(guest.GuestId, null, InvitationSourcesType.Sms);
    }

    /// <summary>
    /// Core writer behind the PersonViewModel paths. Each entry updates or creates a contact
    /// detail, then brings its Sms sources and its email contact in line. NotifyContactSaving is
    /// raised once before any write, and the rows are rebuilt at the end unless the caller turns
    /// that off. Returns the detail ids touched, in input order, leaving out entries whose detail
    /// could not be loaded or created.
    /// </summary>
    private IEnumerable<long> SaveGuests(IEnumerable<InvitedPersonInfo> persons, bool needUpdateGuestList = true)
    {
      var invitedPersonInfos = persons.ToList();
      if (!invitedPersonInfos.Any() || ContactManager == null)
      {
        return Enumerable.Empty<long>();
      }

      NotifyContactSaving();

      var emailGroup = ContactManager.GetGuestsGroupsDict();
      var phonesGroup = this.GuestPhones;
      var addedContactDetailId = new List<long>();

      foreach (var person in invitedPersonInfos)
      {
        // Only a positive person id counts as a link. For linked guests sex stays empty, so it is
        // neither written to the detail nor part of the lookup key.
        long? personId = person.PersonID > 0 ? (long?)person.PersonID : null;
        IPersonName nameInfo = _nameAuthority.ParseName(person.PersonName);
        string birthDate = person.BirthDate?.EncodeDate();
        string sex = string.Empty;
        if (!personId.HasValue)
        {
          sex = ((int)person.PersonSex).ToString();
        }

        string contactNote = person.ContactNote;
        long? imageSource = null;
        string guestId = person.GuestId;

        var provider = person.Provider;
        var providerId = person.ProviderID;

        var detailRecordId = person.ContactDetailRecordId;
        string key = string.Empty;

        // Without a guest id or a detail id, the entry is matched to an existing detail by a key
        // made of name parts, encoded birth date, sex, provider number and provider id. Example:
        // FamilyName "Lee", GivenName "Ann", no suffix, no birth date, unlinked with sex "1",
        // provider value 2 and provider id "p7" give "LeeAnn12p7". If that key is found, its
        // detail id and guest id are reused.
        if (string.IsNullOrEmpty(guestId) || detailRecordId <= 0)
        {
          // we generate key from fk and birthday and sex
          key = $"{nameInfo.FamilyName ?? string.Empty}" +
                $"{nameInfo.GivenName ?? string.Empty}" +
                $"{nameInfo.NameSuffix ?? string.Empty}" +
                $"{birthDate ?? string.Empty}{sex}{(int)provider}{providerId}";

          if (emailGroup.TryGetValue(key, out var cache))
          {
            guestId = cache.Item2;
            detailRecordId = cache.Item1;
          }
        }

        IDbContactDetail detail;
        // Update path: the detail's name, birth date, notes, preferred email and thumbnail are
        // overwritten from the input, and sex only for unlinked guests. A detail id that no longer
        // resolves skips the whole entry, including its phones and email.
        if (detailRecordId > 0 && !string.IsNullOrEmpty(guestId))
        {
          detail = ContactDetailManager.GetDataObject((int)detailRecordId) as IDbContactDetail;
          if (detail == null)
          {
            continue;
          }

          detail.FamilyName = nameInfo.FamilyName;
          detail.GivenName = nameInfo.GivenName;
          detail.NameSuffix = nameInfo.NameSuffix;
          detail.BirthDate = birthDate;
          if (!personId.HasValue)
          {
            detail.Sex = sex;
          }

          detail.Notes = contactNote;
          detail.PreferredEmailContactID = person.PreferredEmailContactID;
          detail.Thumbnail = person.Thumbnail;

          detail.Save();

          addedContactDetailId.Add(detailRecordId);
        }
        else
        {
          // Create path: a new guest id is assigned, and the new detail is added to emailGroup
          // under its key. A later entry in the same batch with the same key therefore updates
          // this detail instead of creating a second one.
          guestId = Guid.NewGuid().ToString();
          detail = ContactDetailManager.CreateContactDetail(
            nameInfo.FamilyName,
            nameInfo.GivenName,
            nameInfo.NameSuffix,
            birthDate,
            !personId.HasValue ? sex : string.Empty,
            contactNote,
            imageSource,
            personId,
            provider,
            providerId,
            guestId,
            ContactFlag.NONE,
            null,
            person.Thumbnail
          );

          if (detail == null)
          {
            continue;
          }

          detail.Save();

          emailGroup.Add(key, (detail.ID, guestId));
          addedContactDetailId.Add(detail.ID);
        }

        {
          // Editable emails are stored as Mail sources and all others as Person sources. This
          // matters only when a new email contact is created below.
          var invitationSourceType = person.IsEditableEmail ? InvitationSourcesType.Mail : InvitationSourcesType.Person;

          // We remove all the phones that doesn't exist anymore and create the ones that don't exit
          var phoneContacts = detail.Contacts.Where(a => a.InvitationSourceType == InvitationSourcesType.Sms).ToList();
          // The comma-separated input is split, trimmed and de-duplicated, then compared with the
          // detail's stored Sms contacts. Example: stored 111 and 222 with input "222, 333" remove
          // 111 and create 333. Stored 111 with empty input removes 111, and no stored phones with
          // empty input change nothing.
          var guestPhones = (person.Phone ?? string.Empty).Split(',')
            .Where(a => !string.IsNullOrEmpty(a))
            .Select(a => a.Trim()).Distinct().ToList();
          if (phoneContacts.Any() && !guestPhones.Any())
          {
            // No phone, all phones removed
            foreach (var item in phoneContacts)
            {
              item.Remove();
            }
          }
          else if (!phoneContacts.Any() && guestPhones.Any())
          {
            // No phones, all phones added
            foreach (var guestPhone in guestPhones)
            {
              var contact = ContactManager.CreateContact(guestPhone, InvitationSourcesType.Sms,
                person.Status, person.Hidden, person.AuthorId, detail, person.AcceptedModifyDate, person.DocViewedDate);
              contact?.Save();
            }
          }
          else if (phoneContacts.Any() && guestPhones.Any())
          {
            // Phones changed, remove and add accordingly
            var phonesToRemove = phoneContacts.Where(x => !guestPhones.Any(y => x.InvitationSource == y));
            var phonesToAdd = guestPhones.Where(x => !phoneContacts.Any(y => y.InvitationSource == x));

            foreach (var item in phonesToRemove)
            {
              item.Remove();
            }

            foreach (var guestPhone in phonesToAdd)
            {
              var contact = ContactManager.CreateContact(guestPhone, InvitationSourcesType.Sms,
                person.Status, person.Hidden, person.AuthorId, detail, person.AcceptedModifyDate, person.DocViewedDate);
              contact?.Save();
            }
          }

          // A guest with no contact record gets a new email contact with the input's status,
          // hidden flag, author and dates. CreateContact is called even when the email is null or
          // empty.
          if (person.ContactRecordId <= 0)
          {
            var invitedEmail = ContactManager.CreateContact(person.Email, invitationSourceType,
              person.Status, person.Hidden, person.AuthorId, detail, person.AcceptedModifyDate, person.DocViewedDate);
            if (invitedEmail != null)
            {
              invitedEmail.Save();
            }
          }
          else
          {
            // Existing record: for an editable email, finding a Person contact with the same email
            // (ignoring case) means nothing is updated; otherwise the detail's first Mail contact
            // takes the new email and state. For a non-editable email, the Person contact with
            // that email is updated. When nothing matches, nothing is written.
            IDbContact guest = null;
            if (person.IsEditableEmail)
            {
              var mail = detail.Contacts.FirstOrDefault(a =>
                string.Equals(a.InvitationSource, person.Email, StringComparison.OrdinalIgnoreCase) &&
                a.InvitationSourceType == InvitationSourcesType.Person);
              if (mail == null)
              {
                guest = detail.Contacts.FirstOrDefault(a => a.InvitationSourceType == InvitationSourcesType.Mail);
              }
            }
            else
            {
              guest = detail.Contacts.FirstOrDefault(a =>
                string.Equals(a.InvitationSource, person.Email, StringComparison.OrdinalIgnoreCase) &&
                a.InvitationSourceType == InvitationSourcesType.Person);
            }

            if (guest != null)
            {
              guest.InvitationSource = person.Email;
              guest.Status = person.Status;
              guest.Hidden = person.Hidden;
              guest.AuthorID = person.AuthorId;
              guest.AcceptedModifyDate = person.AcceptedModifyDate;
              guest.DocViewedDate = person.DocViewedDate;

              guest.Save();
            }
          }
        }
      }

      if (needUpdateGuestList)
      {
        UpdateGuestList();
      }

      return addedContactDetailId;
    }

    public event EventHandler UpdatingContactInformation;

    private void NotifyContactSaving()
    {
      UpdatingContactInformation?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The view model's email is written only when the record is a Person source. The rows are
    /// rebuilt whenever the guard passes, even if no record matched.
    /// </summary>
    public void UpdateGuestByPersonIDAndEmptyEmail(PersonViewModel guestUpdate)
    {
      if (guestUpdate.ContactRecordId == 0 || string.IsNullOrEmpty(guestUpdate.PersonEmail) || ContactManager == null)
      {
        return;
      }

      if (ContactManager.GetDataObject((int)guestUpdate.ContactRecordId) is IDbContact dbContact && dbContact.InvitationSourceType == InvitationSourcesType.Person)
      {
        dbContact.InvitationSource = guestUpdate.PersonEmail;
        dbContact.Save();
      }

      UpdateGuestList();
    }

    /// <summary>
    /// The owner row, rows without a guest id and rows without a stored detail (id below 1) are
    /// ignored before the edit is saved.
    /// </summary>
    public void SaveGuest(PersonViewModel person, string oldEmail, IEnumerable<string> personPhones, bool addAsNewContact = false)
    {
      if (person?.IsOwner == true)
        return;

      if (string.IsNullOrEmpty(person?.GuestId) || (person.ContactDetailRecordId < 1))
        return;

      this.SaveGuests(person, oldEmail, addAsNewContact);
    }

    public event Action<long> EditedSelectionPersonChanged;

    /// <summary>
    /// With addAsNewContact, a non-empty email and a stored detail, the email becomes a new Mail
    /// contact on that detail unless a Person or Mail contact there already has it (ignoring case).
    /// In that case, or without the flag, the row goes through the core SaveGuests without
    /// rebuilding the rows.
    /// </summary>
    public void SaveGuests(PersonViewModel contact, string oldEmail, bool addAsNewContact = false)
    {
      if (contact == null || contact.IsOwner)
        return;

      if ((!string.IsNullOrEmpty(contact.PersonEmail)) && addAsNewContact && contact.ContactDetailRecordId > 0)
      {
        var detail = ContactDetailManager.GetDataObject((int)contact.ContactDetailRecordId) as IDbContactDetail;
        if (detail == null)
        {
          return;
        }

        //check for contacts with the same email
        var detailContact = detail.Contacts.FirstOrDefault(
   c => (c.InvitationSourceType == InvitationSourcesType.Person || c.InvitationSourceType == InvitationSourcesType.Mail) && string.Equals(c.InvitationSource, contact.PersonEmail, StringComparison.OrdinalIgnoreCase));

        if (detailContact == null)
        {
          var itemContact = ContactManager.CreateContact(contact.PersonEmail, InvitationSourcesType.Mail, InvitationStatus.NotInvited, false, null, detail);
          if (itemContact == null)
          {
            return;
          }

          itemContact.Save();

          // After the new Mail contact is saved, the detail's other Mail contacts and any contacts
          // with an empty source are hidden through RemoveGuests, which also rebuilds the rows.
          // When the row had no earlier email but has a record, that record is hidden too.
          var itemInfoForRemoving = ContactManager.GetContactsByContactDetailId(contact.ContactDetailRecordId)
                                      .Where(x => (string.IsNullOrEmpty(x.InvitationSource) || x.InvitationSourceType == InvitationSourcesType.Mail) && x.ID != itemContact?.ID);

          if (itemInfoForRemoving != null && itemInfoForRemoving.Any())
          {
            RemoveGuests(itemInfoForRemoving.Select(x => (long)x.ID));
          }

          if (string.IsNullOrEmpty(oldEmail) && contact.ContactRecordId > 0)
          {
            RemoveGuests(new[] { contact.ContactRecordId });
          }

          // The row now points at the new, uninvited Mail contact. Changes are committed before
          // the core save reads the detail's contacts again.
          contact.InvitationSent = false;
          contact.PrefferedEmailContact = itemContact.ID;
          contact.IsEditable = true;

          ContactManager.CommitChangesNow();

          var invitedPerson = CreateInvitedPersonInfo(contact);

          // The core save is given the new record id, so it takes the existing-record branch
          // instead of creating yet another contact.
          invitedPerson.ContactRecordId = itemContact.ID;

          SaveGuests(new[] { invitedPerson }, false);

          // Every shown row of the same detail gets the new preferred email id, and
          // EditedSelectionPersonChanged then reports the detail id.
          var contactsWithTheSameDetailID = Guests.Where(x => x.ContactDetailRecordId == contact.ContactDetailRecordId);

          if (contactsWithTheSameDetailID != null && contactsWithTheSameDetailID.Any())
          {
            foreach (var g in contactsWithTheSameDetailID)
            {
              g.PrefferedEmailContact = itemContact.ID;
            }
          }

          EditedSelectionPersonChanged?.Invoke(contact.ContactDetailRecordId);

          return;
        }
      }

      SaveGuests(new[] { CreateInvitedPersonInfo(contact) }, false);
    }

    /// <summary>
    /// Explicit interface member that drops the returned detail ids.
    /// </summary>
    void ITreeVaultSharingService.SaveGuests(IEnumerable<PersonViewModel> persons) => SaveGuests(persons);

    public IEnumerable<long> SaveGuests(IEnumerable<PersonViewModel> persons)
    {
      if (persons == null || !persons.Any())
      {
        return Enumerable.Empty<long>();
      }

      // The owner row is filtered out before conversion, and the core save rebuilds the rows.
      return this.SaveGuests(persons.Where(p => !p.IsOwner).Select(p => CreateInvitedPersonInfo(p)));
    }

    /// <summary>
    /// Viewed takes precedence over Accepted, and Accepted over Invited or NotInvited. For example,
    /// InvitationSent false with both AcceptedModifyDate and DocViewedDate set gives Viewed. A null
    /// PersonId becomes 0, which the core save treats as unlinked, and the birthdate is kept only
    /// when it is a Date.
    /// </summary>
    private InvitedPersonInfo CreateInvitedPersonInfo(PersonViewModel p)
    {
      InvitationStatus invitationSendStatus = p.InvitationSent ? InvitationStatus.Invited : InvitationStatus.NotInvited;
      if (p.AcceptedModifyDate != null)
      {
        invitationSendStatus = InvitationStatus.Accepted;
      }

      if (p.DocViewedDate != null)
      {
        invitationSendStatus = InvitationStatus.Viewed;
      }

      return new InvitedPersonInfo()
      {
        PersonID = p.PersonId ?? 0,
        PersonName = p.PersonName,
        BirthDate = p.PersonBirthdate as Date,
        Email = p.PersonEmail,
        Phone = p.PersonPhone,
        Status = invitationSendStatus,
        PersonSex = p.PersonSex,
        ContactNote = p.Notes,
        GuestId = p.GuestId,
        AuthorId = p.AuthorId,
        ContactRecordId = p.ContactRecordId,
        ContactDetailRecordId = p.ContactDetailRecordId,
        Provider = p.Provider,
        ProviderID = p.ProviderId,
        PreferredEmailContactID = p.PrefferedEmailContact,
        Thumbnail = p.PersonImage,
        IsEditableEmail = p.IsEditable,
        AcceptedModifyDate = p.AcceptedModifyDate,
        DocViewedDate = p.DocViewedDate
      };
    }

    /// <summary>
    /// An ImageSource is converted only when it is a BitmapSource, since the as-cast gives null
    /// otherwise. A string is read as a file path, and anything else gives null.
    /// </summary>
    private Bitmap GetBitmapPhoto(object photoObj) => photoObj switch
    {
        ImageSource source => FTM.Shared.Controls.ImageProcessing.ImageUtils.BitmapSourceToBitmap(source as System.Windows.Media.Imaging.BitmapSource),
        string filePath => FTM.Shared.Controls.ImageProcessing.ImageUtils.GdiImageFromFile(filePath),
        _ => null
    };

    /// <summary>
    /// Imports address-book contacts as guest details. Only entries without a contact record are
    /// written. Each gets Unknown sex and a new guest id, Person sources for valid emails not yet
    /// used by a Person or Mail source, and Sms sources for phones not yet known. Both sets grow
    /// inside the loop, so a new value is attached to at most one detail in the batch.
    /// </summary>
    public IEnumerable<long> SaveGuests(IEnumerable<ContactViewModel> contacts, bool needUpdateGuestList = true)
    {
      var contactsList = contacts.ToList();
      if (!contactsList.Any() || ContactManager == null)
      {
        return Enumerable.Empty<long>();
      }

      var emailGroup = ContactManager.GetGuestsGroupsDict();
      var phonesGroup = this.GuestPhones;
      var invitationSources = new List<(string, InvitationStatus)>(ContactManager.GetInvitationSources(InvitationSourcesType.Person));
      invitationSources.AddRange(ContactManager.GetInvitationSources(InvitationSourcesType.Mail));

      var emails = new HashSet<string>(invitationSources.Where(x => !string.IsNullOrEmpty(x.Item1)).Select(x => x.Item1));
      var addedContactDetailId = new List<long>();

      foreach (var person in contactsList)
      {
        IPersonName nameInfo = _nameAuthority.ParseName(person.Contact?.Name?.DisplayName);
        string birthDate = null;
        if (person.Contact?.Birthday is not null)
        {
          // Birthdays before 1900 are encoded again from month and day alone, with the OnOrAfter
          // modifier; a birthday of 1850-03-04 keeps only March 4.
          Date date = Date.CreateInstance(SDNDate.Encode(person.Contact.Birthday.Value));
          if (date?.Year < 1900) date = Date.CreateInstance(SDNDate.Encode(null, person.Contact.Birthday.Value.Month, person.Contact.Birthday.Value.Day, DateModifier.OnOrAfter));

          birthDate = date?.EncodeDate();
        }
        string sex = ((int)Sex.Unknown).ToString();
        string contactNote = person.Contact?.Note;
        long? imageSource = null;
        string guestId = Guid.NewGuid().ToString();

        var provider = person.Contact?.Provider ?? ContactProvider.None;
        var providerId = person.Contact?.ProviderID;

        var detailRecordId = person.ContactDetailRecordId;
        var bitmapImage = GetBitmapPhoto(person.Contact.Photo);

        string key = string.Empty;

        // guestId is always a fresh Guid here, so the key lookup runs only when the contact has no
        // detail id. A match reuses that detail's id and guest id.
        if (string.IsNullOrEmpty(guestId) || detailRecordId <= 0)
        {
          // we generate key from fk and birthday and sex
          key = $"{nameInfo.FamilyName ?? string.Empty}" +
                $"{nameInfo.GivenName ?? string.Empty}" +
                $"{nameInfo.NameSuffix ?? string.Empty}" +
                $"{birthDate ?? string.Empty}{sex}{(int)provider}{providerId}";

          if (emailGroup.TryGetValue(key, out var cache))
          {
            guestId = cache.Item2;
            detailRecordId = cache.Item1;
          }
        }

        // Contacts that already have a record are skipped entirely, emails and phones included.
        if (person.ContactRecordId <= 0)
        {
          var needAddManualMail = false;

          IDbContactDetail detail = null;
          // An existing detail only receives new sources; its name, notes and photo stay as
          // stored, and needAddManualMail stays false, so no empty source is added.
          if (detailRecordId > 0 && !string.IsNullOrEmpty(guestId))
          {
            detail = ContactDetailManager.GetDataObject((int)detailRecordId) as IDbContactDetail;
            if (detail == null)
            {
              continue;
            }

            addedContactDetailId.Add(detailRecordId);
          }
          else
          {
            // A new detail starts out needing an empty placeholder source; that need is cleared as
            // soon as one email is attached.
            needAddManualMail = true;
            guestId = Guid.NewGuid().ToString();
            detail = ContactDetailManager.CreateContactDetail(
              nameInfo.FamilyName,
              nameInfo.GivenName,
              nameInfo.NameSuffix,
              birthDate,
              sex,
              contactNote,
              imageSource,
              null,
              provider,
              providerId,
              guestId,
              ContactFlag.NONE,
              null,
              bitmapImage
            );

            if (detail == null)
            {
              continue;
            }

            detail.Save();

            emailGroup.Add(key, (detail.ID, guestId));
            addedContactDetailId.Add(detail.ID);
          }

          if (person.Contact?.EmailAddresses is { } emailAddresses)
          {
            foreach (string email in emailAddresses.Select(ea => ea.Address))
            {
              // An email is attached only if Utils.IsValidMail accepts it and the set does not
              // hold it yet. The set uses the default ordinal, case-sensitive comparer.
              if (Utils.IsValidMail(email) && !emails.Contains(email))
              {
                if (AddSourceToContact(email, InvitationSourcesType.Person, detail))
                {
                  needAddManualMail = false;
                  emails.Add(email);
                }
              }
            }
          }

          // The empty Person source gives the new detail at least one source, so it is not removed
          // by ContactDetailManager.RemoveItemsWithoutSources, which UpdateGuestList calls.
          if (needAddManualMail)
          {
            AddSourceToContact(string.Empty, InvitationSourcesType.Person, detail);
          }

          if (person.Contact?.Phones is { } phones)
          {
            foreach (string phone in phones)
            {
              if (!string.IsNullOrEmpty(phone) && !phonesGroup.Contains(phone))
              {
                if (AddSourceToContact(phone, InvitationSourcesType.Sms, detail))
                {
                  phonesGroup.Add(phone);
                }
              }
            }
          }
        }
      }

      if (needUpdateGuestList)
      {
        UpdateGuestList();
      }

      return addedContactDetailId;

      // Local helper: creates and saves an uninvited, visible source on the detail, and returns
      // false only when CreateContact returns null.
      bool AddSourceToContact(string source, InvitationSourcesType sourceType, IDbContactDetail dbContactDetail)
      {
        var contact = ContactManager.CreateContact(source, sourceType, InvitationStatus.NotInvited,
          false, null, dbContactDetail);
        if (contact == null)
        {
          return false;
        }

        contact.Save();

        return true;
      }
    }

    /// <summary>
    /// Copies data from the linked tree person into the guest's detail. It needs a contact record,
    /// a detail record and a linked person id, and does nothing if the person or the detail cannot
    /// be loaded. The person comes from the root work item's data service.
    /// </summary>
    public void UpdateGuest(PersonViewModel guest)
    {
      if (guest == null || guest.ContactRecordId == 0 || guest == null || guest.ContactDetailRecordId == 0 || ContactManager == null || guest.PersonId.GetValueOrDefault() == 0)
      {
        return;
      }

      var person = (_workItem.RootWorkItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbPersonManager?.Get((int)guest.PersonId.Value);
      if (person == null)
      {
        return;
      }

      var detail = ContactDetailManager.GetDataObject((int)guest.ContactDetailRecordId) as IDbContactDetail;

      if (detail != null)
      {
        // A field is copied only when the tree has a usable value (a name that is not empty or
        // unknown, a known sex, a non-empty birth date), so gaps in the tree never blank out what
        // the detail already holds.
        if (!PersonName.IsEmptyOrUnknown(person.FullName))
        {
          detail.FamilyName = person.FamilyName;
          detail.GivenName = person.GivenName;
          detail.NameSuffix = person.NameSuffix;
        }

        if (person.Sex.TranslateSex() != Sex.Unknown)
        {
          detail.Sex = person.Sex;
        }

        var birthDate = person.BirthDate;
        if (!string.IsNullOrEmpty(birthDate))
        {
          detail.BirthDate = birthDate;
        }

        // With a preferred media file, the thumbnail is built from the file at the constructed
        // media path if that file exists, and is otherwise taken from the media record. A null
        // result keeps the old thumbnail.
        if (person.PreferredMediaFileId > 0)
        {
          System.Drawing.Image thumbImage = null;

          var fileName = PersonProfilesUtil.ConstructMediaPath(guest.PersonId.Value, null);
          if (File.Exists(fileName))
          {
            thumbImage = FTM.Shared.ImageUtils.CreateThumbnail(fileName) as System.Drawing.Image;
          }
          else
          {
            thumbImage = person.PreferredMediaFile.Thumbnail;
          }

          if (thumbImage != null)
          {
            detail.Thumbnail = thumbImage;
          }
        }

        detail.Save();

        ContactDetailManager.CommitChangesNow();

        // Facts of type 52 replace the detail's Sms sources only when at least one of them has
        // text. Every fact of that type is then created again as an uninvited source, and the
        // changes are committed.
        IList<IDbFact> phones = person.GetFacts(52);
        if (phones.Any(x => !string.IsNullOrEmpty(x.Text)))
        {
          //remove old phones from contacts
          ContactManager.RemoveInvitationSourcesForDetailRecord(guest.ContactDetailRecordId, InvitationSourcesType.Sms);
          foreach (IDbFact phone in phones)
          {
            var contact = ContactManager.CreateContact(phone.Text, InvitationSourcesType.Sms, InvitationStatus.NotInvited, false, null, detail);
            contact?.Save();
          }

          ContactManager.CommitChangesNow();
        }

        if (string.IsNullOrEmpty(guest.PersonEmail) && guest.ContactRecordId > 0)
        {
          IList<IDbFact> emails = person.GetFacts(50);

          if (emails != null && emails.Any())
          {
            string preferredEmail = emails.FirstOrDefault(x => x.IsPreferred)?.Text;
            if (!UpdateCurrentContactEmail(guest.ContactRecordId, preferredEmail))
            {
              var otherEmails = emails.Where(x => !x.IsPreferred && !string.IsNullOrEmpty(x.Text))?.Select(x => x.Text?.ToLower() ?? string.Empty);
              if (otherEmails.Any())
              {
                foreach (string personEmail in otherEmails)
                {
                  if (UpdateCurrentContactEmail(guest.ContactRecordId, personEmail))
                  {
                    break;
                  }
                }
              }
            }
          }
        }

        UpdateGuestList();
      }

      // Accepts only an email that Utils.IsValidMail passes and that no contact already uses as a
      // source. It is written only to a Person contact, and the changes are committed only when
      // Save reports success.
      bool UpdateCurrentContactEmail(long contactRecordId, string email)
      {
        if (!Utils.IsValidMail(email) || ContactManager.ContainsInvitationSource(email))
        {
          return false;
        }

        if (ContactManager.GetDataObject((int)contactRecordId) is IDbContact dbContact &&
            dbContact.InvitationSourceType == InvitationSourcesType.Person)
        {
          dbContact.InvitationSource = email;
          var saved = dbContact.Save();
          if (saved)
          {
            ContactManager.CommitChangesNow();
          }

          return saved;
        }

        return false;
      }
    }

    /// <summary>
    /// Removes guests matched by provider pairs after the user confirms. Only the first detail id
    /// per pair is used, and duplicates collapse in the set. Returns false when nothing matched,
    /// when the user declines, or when a single id does not load as a detail, since confirmation
    /// then stays false.
    /// </summary>
    public async Task<bool> RemoveGuestsWithUIByProvidersIds(IEnumerable<(ContactProvider, string)> contactsByProvider)
    {
      if (contactsByProvider?.Any() != true)
      {
        return false;
      }
      
      var detailIds = new HashSet<long>();

      var guestName = string.Empty;
      foreach (var (contactProvider, providerId) in contactsByProvider)
      {
        var detailsIds = this.ContactDetailManager.GetDetailsIdsForProviderAndProviderId(contactProvider, providerId);
        var currentId = detailsIds?.FirstOrDefault();
        if (currentId.HasValue)
        {
          detailIds.Add(currentId.Value);
        }
      }

      if (!detailIds.Any())
      {
        return false;
      }

      IFTMMessageBoxService messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
      var hwndowner = FTMApplicationContext.Instance.MainForm.Handle;

      var isConfirmed = false;
      // Single-guest dialog: the name comes from the detail, falling back to the linked tree
      // person when the detail's name is empty or unknown. If both are unusable, the name stays
      // empty.
      if (detailIds.Count == 1)
      {
        // remove for 1 guest only
        if (ContactDetailManager.GetDataObject((int)detailIds.First()) is IDbContactDetail detailInfo)
        {
          var personName = new PersonName(detailInfo.GivenName, detailInfo.FamilyName, detailInfo.NameSuffix);
          if (PersonName.IsEmptyOrUnknown(personName.FullName))
          {
            var personID = detailInfo.PersonID;
            if (personID.HasValue)
            {
              if ((_workItem.RootWorkItem.Services.Get<IDataService>() as DataManager)?.NextDB?.DbPersonManager?.Get((int)personID.Value) is IDbPerson personInfo)
              {
                personName = new PersonName(personInfo.GivenName, personInfo.FamilyName, personInfo.NameSuffix);
              }
            }
          }

          if (!PersonName.IsEmptyOrUnknown(personName.FullName))
          {
            guestName = personName.ToString();
          }

          // The dialog is passed Accepted when the preferred email contact, or else the detail's
          // first Person or Mail contact, is Invited or Accepted. Any other state, Viewed
          // included, shows New.
          var prefferedEmailContactID = detailInfo.PreferredEmailContactID;
          var shareStatus = ViewerDocument.StatusEnum.New;

          var preferredEmailInfo = prefferedEmailContactID.HasValue ? this.ContactManager?.GetDataObject((int)prefferedEmailContactID.Value) as IDbContact : null;
          if (preferredEmailInfo == null)
          {
            preferredEmailInfo = this.ContactManager?.GetContactsByContactDetailId(detailInfo.ID)?
              .Where(x => x.InvitationSourceType == InvitationSourcesType.Person || x.InvitationSourceType == InvitationSourcesType.Mail).FirstOrDefault();
          }

          if ((preferredEmailInfo != null && preferredEmailInfo.Status == InvitationStatus.Accepted) ||
              (preferredEmailInfo != null && preferredEmailInfo.Status == InvitationStatus.Invited))
          {
            shareStatus = ViewerDocument.StatusEnum.Accepted;
          }

          isConfirmed = messageBoxService.ShowDeleteForPersonSharingTreeDialog(guestName, shareStatus, hwndowner);
        }
      }
      else
      {
        isConfirmed = messageBoxService.ShowDeleteForMultiplePersonSharingTreeDialog(hwndowner);
      }

      if (!isConfirmed)
      {
        guestName = null;
        detailIds = null;

        return false;
      }

      // allDetailIds gathers the contact record ids of every contact of each chosen detail.
      // Sources of contacts that are not NotInvited and have a non-empty source are stopped on the
      // server first.
      var allDetailIds = new HashSet<long>();
      var removedEmails = new HashSet<string>();
      foreach (var detailId in detailIds)
      {
        var guests = this.ContactManager?.GetContactsByContactDetailId(detailId);
        if (guests != null && guests.Any())
        {
          // Processing each lable of person
          foreach (var guest in guests)
          {
            if (guest.Status != InvitationStatus.NotInvited && !string.IsNullOrEmpty(guest.InvitationSource))
            {
              removedEmails.Add(guest.InvitationSource);
            }

            allDetailIds.Add(guest.ID);
          }
        }
      }

      if (removedEmails.Any())
      {
        // Awaited before hiding. StopSharing ends with a refresh whose exceptions propagate out of
        // this method.
        await this.StopSharing(removedEmails.ToArray());
      }

      // The hiding happens inside a CommandDeleteGuest, created with the guest name for one detail
      // or with the contact count otherwise, and disposed right after.
      using (var _ = detailIds.Count == 1 ? GuestsCommandCreator.Create<CommandDeleteGuest>(guestName) : GuestsCommandCreator.Create<CommandDeleteGuest>(allDetailIds.Count))
      {
        this.RemoveGuests(allDetailIds);
      }

      return true;
    }

    /// <summary>
    /// Removal only sets Hidden on each contact record and skips ids that do not resolve to a
    /// contact. UpdateGuestList, called once after all saves, then runs
    /// RemoveHiddenNotInvitedGuests and RemoveItemsWithoutSources.
    /// </summary>
    public void RemoveGuests(IEnumerable<long> contactIds)
    {
      if (contactIds?.Any() != true || ContactManager == null)
      {
        return;
      }

      foreach (long contactId in contactIds)
      {
        if (this.ContactManager.GetDataObject((int)contactId) is IDbContact dbContact)
        {
          dbContact.Hidden = true;
          dbContact.Save();
        }
      }

      UpdateGuestList();
    }

    /// <summary>
    /// The rows' contact records are hidden, as RemoveGuests of their ids does.
    /// </summary>
    public void RemoveGuests(IEnumerable<PersonViewModel> guests) => RemoveGuests(guests?.Select(g => g.ContactRecordId));

    public bool ContainsGuest(string email)
    {
      // The match is left to PersonViewModel.Equals, called with the raw string.
      return this.Guests.Any(g => g.Equals(email));
    }

    public bool ContainsGuest(ContactProvider provider, string providerId)
    {
      return this.ContactDetailManager.ContainsContact(provider, providerId);
    }
    #endregion

    /// <summary>
    /// Every refresh runs RefreshImpl through _refreshQueue: non-forced calls use ExecuteOrCurrent
    /// and forced calls use Continue. The file-status and sharing-info handlers force; database
    /// open, undo and redo, stop-sharing and profile changes do not.
    /// </summary>
    public Task Refresh(bool force = false)
    {
      if (!force)
        return _refreshQueue.ExecuteOrCurrent(this.RefreshImpl);
      else
        return _refreshQueue.Continue(this.RefreshImpl);
    }

    /// <summary>
    /// If the watcher is in the middle of a check, its immediate check is awaited so the sync id
    /// read next is current. Without a sync id or a resolvable document service it returns and
    /// leaves the existing state as it is.
    /// </summary>
    async private Task RefreshImpl()
    {
      if (_existenceOriginalFileWatcher.IsCheckInProgress)
      {
        await _existenceOriginalFileWatcher.CheckExistenceImmediately();
      }

      this.UpdateDocumentCloudService(_existenceOriginalFileWatcher.OriginalFileSyncId);
      if (string.IsNullOrEmpty(_existenceOriginalFileWatcher.OriginalFileSyncId) || _documentCloudService == null)
      {
        return;
      }

      try
      {
        SharedDocumentInfo? sharedDocInfo = SDIConvert(await _documentCloudService.GetDocumentSharingInfoAsync(CancellationToken.None));

        // The profile is fetched only when none is cached; ClearState resets it, and the profile
        // and timer handlers replace it.
        if (_userProfile == null)
        {
          var userProfile = await _cloudSyncService.GetUserProfileService()?.GetProfileAsync(CancellationToken.None);
          this._userProfile = userProfile;
        }

        UpdateState(sharedDocInfo);
      }
      catch (HttpApiException ex) when (ex.ErrorCode == 404) // Residue on server, most likely caused by possible race conditions in the cloud
      {
        // A 404 is handled as a document with no guests instead of an error. The profile is loaded
        // only if neither an owner name nor a profile is known yet. Any other failure clears all
        // sharing state.
        if (TreeInfo?.Owner == null && _userProfile == null)
        {
          var userProfile = await _cloudSyncService.GetUserProfileService()?.GetProfileAsync(CancellationToken.None);
          this._userProfile = userProfile;
        }

        UpdateState(SharedDocumentInfo.NoGuests);
      }
      catch
      {
        ClearState();
      }
    }

    /// <summary>
    /// Applies fetched sharing info. A signed-out user or missing document info clears everything.
    /// Otherwise limits and account flags come from the profile service, the info is stored, the
    /// owner name is taken from the profile, the rows are rebuilt and SharedDocumentInfoUpdated is
    /// raised; exceptions are swallowed.
    /// </summary>
    private void UpdateState(SharedDocumentInfo? sharedDocumentInfo)
    {
      if (!_cloudSyncService.IsLoggedIn)
      {
        ClearState();
        return;
      }

      try
      {
        if (!CanUpdateTreeInfo())
        {
          ClearState();
          return;
        }

        var userProfileService = _cloudSyncService.GetUserProfileService();
        if (userProfileService != null)
        {          
          // A missing expiry flag counts as not expired, so invitations stay allowed; a missing
          // limit becomes 0.
          this.CanInviteGuests = !userProfileService.IsExpired.GetValueOrDefault();
          this.GuestsLimit = userProfileService.LimitToInviteGuests.GetValueOrDefault();
          var isGuestAccount = userProfileService.IsGuestAccount.GetValueOrDefault();
          // GuestCollectionChanged is raised here only when the account flag actually flips.
          if (this.IsGuestAccount != isGuestAccount)
          {
            this.IsGuestAccount = isGuestAccount;
            EnsureUIThread(() => this.GuestCollectionChanged?.Invoke(this, EventArgs.Empty));
          }
        }

        _sharedDocumentInfo = sharedDocumentInfo;
        if (!IsOriginalUploadedTVFileOpenNow && sharedDocumentInfo != null)
        {
          // UpdateGuestList takes care of it only if file is open.
          EnsureUIThread(()=> this.GuestCollectionChanged?.Invoke(this, EventArgs.Empty));
        }

        if (TreeInfo != null && _userProfile != null)
        {
          // Example: FirstName "Ann" and LastName "Lee" give Owner "Ann Lee"; the space is added
          // even when one part is empty.
          TreeInfo.Owner = _userProfile.FirstName + " " + _userProfile.LastName;
        }

        UpdateGuestList();
        SharedDocumentInfoUpdated?.Invoke(this, _sharedDocumentInfo);
      }
      catch (Exception)
      {
        // ignored
      }
    }

    public event EventHandler<SharedDocumentInfo?> SharedDocumentInfoUpdated;
    public event EventHandler<TreeInfoViewModel> TreeInfoViewModelUpdated;
    /// <summary>
    /// Reconciles local contacts with the server viewers, then rebuilds the rows. Reconciliation
    /// runs only when the open database's TreeVault sync id is set and either matches the cached
    /// info's sync id (ignoring case) or the cached info reports no guests; with no cached info it
    /// is skipped. Cleanup, the server stop for hidden invited sources and the UI rebuild run on
    /// each call that has both managers.
    /// </summary>
    private void UpdateGuestList()
    {
      if (ContactManager == null || ContactDetailManager == null)
      {
        return;
      }

      var dataManager = _workItem.Services.Get<IDataService>() as DataManager;
      IEnumerable<ViewerDocument> viewers = _sharedDocumentInfo?.Viewers ?? Enumerable.Empty<ViewerDocument>();
      var treeVaultSyncId = dataManager?.NextDB?.TreeVaultJournalJournalProvider?.SyncId;

      if (treeVaultSyncId.HasValue == true && treeVaultSyncId.Value != default &&
        (treeVaultSyncId.Value.ToString().Equals(this._sharedDocumentInfo?.SyncId, StringComparison.OrdinalIgnoreCase) || _sharedDocumentInfo?.HaveGuests == false))
      {
       // Let's try to create contacts that viewers', but we dont have in contacts table.
       // populate emailGroup
        var itemsGE0 = new List<(string, InvitationStatus)>();
        itemsGE0.AddRange(ContactManager.GetInvitationSources(InvitationSourcesType.Person));
        itemsGE0.AddRange(ContactManager.GetInvitationSources(InvitationSourcesType.Mail));

        var emailGroup = new Dictionary<string, (string, InvitationStatus)>();

        // emailGroup maps each lowercased Person or Mail source to its original text and status.
        // When sources differ only in case, the one enumerated last wins.
        foreach ((string strSource, InvitationStatus status) in itemsGE0)
        {
          string o = strSource;
          InvitationStatus p = status;
          emailGroup[o.ToLowerInvariant()] = (o, p);
        }

        // let's begin add missing emails to contacts
        var emailsInGroup = emailGroup.Keys.Select(x => x?.ToLowerInvariant() ?? string.Empty);

        // keysToAdd keeps the first viewer for each lowercased email. emailsToAdd holds viewer
        // emails, lowercased with null as empty, that have no local source.
        var keysToAdd = viewers.Where(x => !string.IsNullOrEmpty(x.Email))
          .GroupBy(x => x.Email.ToLowerInvariant())
          .ToDictionary(g => g.Key, g => g.First());

        var emailsToAdd = viewers.Select(x => x.Email?.ToLowerInvariant() ?? string.Empty).Except(emailsInGroup);

        if (emailsToAdd.Any())
        {
          foreach (string email in emailsToAdd)
          {
            if (!string.IsNullOrEmpty(email))
            {
              //we have all info including an alias which is full name now
              string familyName = null, givenName = null, nameSuffix = null;

              if (keysToAdd.TryGetValue(email.ToLowerInvariant(), out var vd) && !string.IsNullOrEmpty(vd.Alias))
              {
                var pn = _nameAuthority.ParseName(vd.Alias);
                familyName = pn.FamilyName;
                givenName = pn.GivenName;
                nameSuffix = pn.NameSuffix;
              }
              
              if (keysToAdd.TryGetValue(email, out var viewerDocument))
              {
                var contactDetail = ContactDetailManager.CreateContactDetail(familyName, givenName, nameSuffix, null, ((int)Sex.Unknown).ToString(),
                    null, null, null, ContactProvider.None, string.Empty, Guid.NewGuid().ToString(), ContactFlag.NONE, null, null);
                ContactManager.CreateContact(email, InvitationSourcesType.Person, InvitationStatus.Invited,
                    false,
                    null,
                    contactDetail,
                    viewerDocument.AcceptedModify,
                    viewerDocument.DocViewedDate).Save();

                ContactDetailManager.CommitChangesNow();
                ContactManager.CommitChangesNow();

                emailGroup[email.ToLowerInvariant()] = (email, InvitationStatus.Invited);
              } 
            }
          }
        }

        // Viewer emails not found, as written, among the keys of Invited, Accepted or Viewed
        // entries are mapped through their lowercased key to the stored spelling and set to
        // Invited inside a HiddenCommand.
        var emailsToDelete = viewers.Select(x => x.Email).
         Except(emailGroup.Where(a => a.Value.Item2 == InvitationStatus.Invited || a.Value.Item2 == InvitationStatus.Accepted || a.Value.Item2 == InvitationStatus.Viewed).Select(a => a.Key)).
         Select(a => emailGroup[a.ToLowerInvariant()].Item1).Distinct();

        if (emailsToDelete != null && emailsToDelete.Any())
        {
          using (new HiddenCommand("Delete Empty Invitation Sources"))
          {
            ContactManager.SetInvitedStatusForEmails(emailsToDelete, InvitationStatus.Invited);
          }
        }

        // When the server reports no guests but some local source is still marked Invited or
        // beyond, every contact is reset through StopSharingAll and the per-viewer sync below is
        // skipped.
        bool isMarkedAsInvited = false;
        if (this._sharedDocumentInfo?.HaveGuests == false)
        {
          isMarkedAsInvited = emailGroup.Any(x => x.Value.Item2 != InvitationStatus.NotInvited);
          if (isMarkedAsInvited)
          {
            ContactManager.StopSharingAll();
          }
        }

        // Otherwise, local sources marked beyond NotInvited that no viewer has are reset one by
        // one, and then each viewer's contact takes its dates and status from the server.
        if (!isMarkedAsInvited)
        {
          var emailsToRemove = emailGroup.Where(x => x.Value.Item2 != InvitationStatus.NotInvited).Select(a => a.Key);
          foreach (var t in emailsToRemove)
          {
            if (!keysToAdd.ContainsKey(t))
            {
              ContactManager.StopSharingForEmail(t);
            }
          }

          foreach (var viewer in viewers)
          {
            if (!string.IsNullOrEmpty(viewer.Email))
            {
              var mainContact = ContactManager.GetByInvitationSource(viewer.Email);
              if (mainContact != null)
              {
                bool needSave = false;

                // Dates are compared after Utils.GetTrimSecondsTicks and stored as that trimmed
                // value, so a difference the helper removes causes no save; a null on either side
                // counts as a change.
                if (mainContact.AcceptedModifyDate != viewer.AcceptedModify)
                {
                  if (viewer.AcceptedModify == null || mainContact.AcceptedModifyDate == null || Utils.GetTrimSecondsTicks(viewer.AcceptedModify.Value) != Utils.GetTrimSecondsTicks(mainContact.AcceptedModifyDate.Value))
                  {
                    mainContact.AcceptedModifyDate = viewer.AcceptedModify != null ? new DateTime(Utils.GetTrimSecondsTicks(viewer.AcceptedModify.Value)) : (DateTime?)null;
                    needSave = true;
                  }
                }

                if (mainContact.DocViewedDate != viewer.DocViewedDate)
                {
                  if (viewer.DocViewedDate == null || mainContact.DocViewedDate == null || Utils.GetTrimSecondsTicks(viewer.DocViewedDate.Value) != Utils.GetTrimSecondsTicks(mainContact.DocViewedDate.Value))
                  {
                    mainContact.DocViewedDate = viewer.DocViewedDate != null ? new DateTime(Utils.GetTrimSecondsTicks(viewer.DocViewedDate.Value)) : (DateTime?)null;
                    needSave = true;
                  }
                }

                // The status follows the dates: a viewed date gives Viewed, else an accepted date
                // gives Accepted, else Invited. The contact is saved only if a date or the status
                // changed.
                if (mainContact.DocViewedDate != null)
                {
                  if (mainContact.Status != InvitationStatus.Viewed)
                  {
                    mainContact.Status = InvitationStatus.Viewed;
                    needSave = true;
                  }
                }
                else if (mainContact.AcceptedModifyDate != null)
                {
                  if (mainContact.Status != InvitationStatus.Accepted)
                  {
                    mainContact.Status = InvitationStatus.Accepted;
                    needSave = true;
                  }
                }
                else
                {
                  if (mainContact.Status != InvitationStatus.Invited)
                  {
                    mainContact.Status = InvitationStatus.Invited;
                    needSave = true;
                  }
                }

                if (needSave)
                {
                  mainContact.Save();
                }
              }
            }
          }
        }
      }

      // remove guests
      using (var gc = new HiddenCommand("Remove Guests"))
      {
        // Runs inside a HiddenCommand named "Remove Guests" on every call that reaches this point,
        // after any reconciliation above.
        ContactManager.RemoveHiddenNotInvitedGuests();
        ContactDetailManager.RemoveItemsWithoutSources();
      }

      // add details that need cleanup
      var hiddenInvitedSources = ContactManager.GetHiddenInvitedGuestsSources(InvitationSourcesType.Person).ToList();
      hiddenInvitedSources.AddRange(ContactManager.GetHiddenInvitedGuestsSources(InvitationSourcesType.Mail));

      // Hidden contacts still marked invited, Person and Mail, go to StopSharing through the async
      // void wrapper, so this method does not wait. That call's closing refresh can lead back into
      // UpdateGuestList through UpdateState.
      if (hiddenInvitedSources.Any())
      {
        ProcessReStopSharingForHidden(hiddenInvitedSources);
      }

      // Updated guest list from Contacts
      EnsureUIThread(() =>
      {
        // the dataManager can be null when we lock document
        if (ContactManager == null || ContactDetailManager == null)
        {
          return;
        }

        // Runs on the UI thread because it changes the bound collection. The owner row is
        // refreshed first, then rows whose contact record no longer exists are dropped.
        this.UpdateTreeOwnerImpl();

        // remove redundant guests
        _guestsSource.RemoveRange(_guestsSource.Where(item => !ContactManager.ContainsObject((int)item.ContactRecordId)));

        // Rows are matched to contacts by record id. An existing row is updated in place;
        // otherwise a new one is built, linked to the detail's tree person when there is one, and
        // held in allGuestsCache until all contacts are processed, then appended in one AddRange.
        // Only Mail and Person contacts become rows, and a hidden contact removes any row it had.
        if (ContactManager.HasAnyRecords())
        {
          var allGuestsCache = new List<PersonViewModel>();
          foreach (var item in ContactManager.EnumerateAllObjects())
          {
            if (item is not IDbContact guestContact)
            {
              continue;
            }

            if (guestContact.InvitationSourceType != InvitationSourcesType.Mail && guestContact.InvitationSourceType != InvitationSourcesType.Person)
            {
              continue;
            }

            // remove hidden guests
            if (guestContact.Hidden)
            {
              var guest = _guestsSource?.Where(x => x.ContactRecordId == item.ID).FirstOrDefault();
              if (guest != null)
              {
                this._guestsSource.Remove(guest);
              }

              continue;
            }

            // The server viewer with the same email (ignoring case), taking the highest status
            // when several match, provides the fallback status set below.
            var shareStatus = viewers.OrderByDescending(a => a.Status).FirstOrDefault(i => i.Email.Equals(guestContact.InvitationSource, StringComparison.OrdinalIgnoreCase));

            // we may have mutilple contacts refernece same person, we need to merge them
            var existingGuest = _guestsSource.FirstOrDefault(i => i.ContactRecordId == item.ID);

            if (existingGuest == null)
            {
              existingGuest = allGuestsCache.FirstOrDefault(i => i.ContactRecordId == item.ID);
              if (existingGuest == null)
              {
                existingGuest = new PersonViewModel((guestContact.ContactDetail?.PersonID ?? 0) == 0 ? null : dataManager.People.Get((PersonID)(int)guestContact.ContactDetail.PersonID.Value));
                if (!allGuestsCache.Contains(existingGuest))
                {
                  allGuestsCache.Add(existingGuest);
                }
              }
            }

            var contactDetail = guestContact.ContactDetail;

            if (contactDetail != null)
            {
              // A changed link binds the row to the new tree person, or to none.
              if (contactDetail.PersonID != existingGuest.PersonId)
              {
                existingGuest.UpdatePerson(contactDetail.PersonID == null ? null : dataManager.People.Get((PersonID)(int)contactDetail.PersonID.Value));
              }

              var fname = new PersonName(contactDetail.GivenName, contactDetail.FamilyName, contactDetail.NameSuffix);
              existingGuest.FTMPersonName = fname;
              existingGuest.PersonName = fname.ToString("R");
              if (PersonName.IsEmptyOrUnknown(existingGuest.PersonName))
              {
                existingGuest.PersonName = null;
              }

              existingGuest.PersonBirthdate = contactDetail.BirthDate?.DecodeDate();
              existingGuest.GuestId = contactDetail.GuestID;
              // An empty stored sex is parsed as enum value 2.
              existingGuest.PersonSex = (Sex)Enum.Parse(typeof(Sex), string.IsNullOrEmpty(contactDetail.Sex) ? "2" : contactDetail.Sex);
              existingGuest.Notes = contactDetail.Notes;
              existingGuest.PrefferedEmailContact = contactDetail.PreferredEmailContactID;
              existingGuest.ContactDetailRecordId = guestContact.ContactDetail?.ID ?? 0;
              existingGuest.Provider = contactDetail.Provider;
              existingGuest.ProviderId = contactDetail.ProviderID;
              existingGuest.PersonImage = contactDetail.Thumbnail;
              // IsAlive is derived from the birth date alone, through NextDbPerson.IsLiving with
              // true as its second argument.
              existingGuest.IsAlive = NextDbPerson.IsLiving(existingGuest.PersonBirthdate, true);
            }

            // A local Accepted or Viewed maps to the Accepted row status; otherwise the matching
            // viewer's status is used, then New. IsEditable marks Mail sources.
            ViewerDocument.StatusEnum? docStatus = null;
            if (guestContact.Status == InvitationStatus.Accepted || guestContact.Status == InvitationStatus.Viewed)
            {
              docStatus = ViewerDocument.StatusEnum.Accepted;
            }

            existingGuest.PersonEmail = guestContact.InvitationSource;
            existingGuest.InvitationSent = (guestContact.Status != InvitationStatus.NotInvited);

            existingGuest.Status = docStatus ?? shareStatus.Status ?? ViewerDocument.StatusEnum.New;
            existingGuest.DocViewedDate = guestContact.DocViewedDate;
            existingGuest.AcceptedModifyDate = guestContact.AcceptedModifyDate;
            existingGuest.Hidden = guestContact.Hidden;
            existingGuest.AuthorId = guestContact.AuthorID;
            existingGuest.ContactRecordId = guestContact.ID;
            existingGuest.IsEditable = guestContact.InvitationSourceType == InvitationSourcesType.Mail;
          }

          // Update went after remove
          _guestsSource.AddRange(allGuestsCache);
        }

        GuestCollectionChanged?.Invoke(this, EventArgs.Empty);
      });
    }

    public event EventHandler GuestCollectionChanged;

    /// <summary>
    /// TreeInfoViewModelUpdated is raised only when the reference changes, including the change to
    /// null made by ClearState.
    /// </summary>
    public TreeInfoViewModel TreeInfo
    {
      get => _treeInfo;
      private set
      {
        if (_treeInfo != value)
        {
          _treeInfo = value;
          TreeInfoViewModelUpdated?.Invoke(this, _treeInfo);
        }
      }
    }

    public int GuestsLimit { get; private set; }
    public bool IsGuestAccount { get; private set; }
    public bool CanInviteGuests { get; private set; }
    /// <summary>
    /// Counts bound rows only; the owner row in _pvm is never added to _guestsSource.
    /// </summary>
    public int GuestCount => this.Guests.Count;
    public bool IsConnectWSVisible => true;

    /// <summary>
    /// Counts Accepted and NonAccepted statuses among the local rows when the uploaded file is
    /// open, and otherwise among the cached server viewers; 0 when neither is there.
    /// </summary>
    public int InvitationAcceptedGuestCount
    {
      get
      {
        if (IsOriginalUploadedTVFileOpenNow)
        {
          return this.Guests?.Where(x => x.Status == ViewerDocument.StatusEnum.Accepted || x.Status == ViewerDocument.StatusEnum.NonAccepted)?.Count() ?? 0;
        }

        return this._sharedDocumentInfo?.Viewers?.Where(x => x.Status == ViewerDocument.StatusEnum.Accepted || x.Status == ViewerDocument.StatusEnum.NonAccepted)?.Count() ?? 0;
      }
    }

    public bool HasGuestWithInvitationSent => this.Guests.Where(x => x.InvitationSent).Any();
    #endregion

    #region Private members

    private void MakeMigrationFromSetting()
    {
    }

    private readonly ICloudSyncService _cloudSyncService;
    private readonly WorkItem _workItem;
    private readonly WpfObservableRangeCollection<PersonViewModel> _guestsSource;
    private readonly IExistenceOriginalFileWatcher _existenceOriginalFileWatcher;
    /// <summary>
    /// Bound by UpdateDocumentCloudService to the watcher's sync id; its SharingOperationCompleted
    /// is handled only while it is bound.
    /// </summary>
    private IDocumentCloudService _documentCloudService;
    /// <summary>
    /// Last sharing info from the server; null after ClearState or after a completed operation
    /// dropped it.
    /// </summary>
    private SharedDocumentInfo? _sharedDocumentInfo;
    /// <summary>
    /// Profile cache, loaded lazily by RefreshImpl and replaced by the profile-changed and timer
    /// handlers.
    /// </summary>
    private UserProfile _userProfile;
    private OneByOneTaskContinuation _refreshQueue;
    /// <summary>
    /// Polling timer used while the cloud state reporter is offline; created and destroyed only
    /// under the _syncObj lock.
    /// </summary>
    private System.Timers.Timer _stateReporterDownWatchTimer;
    /// <summary>
    /// 60 * 1000 = 60000 ms, so one poll per minute.
    /// </summary>
    const int _sharedStateCheckingPeriodMs = 60 * 1000; // 1 min
    object _syncObj;

    /// <summary>
    /// Lazily loaded id caches, set to null by person or fact saves, by data service removal and by
    /// undo or redo, so the next request loads them again.
    /// </summary>
    private IList<int> _adultLivingOrHasEmailIDs;
    private IList<int> _adultLivingOrHasEmailIDsWithEmailsIDs;
    private TreeInfoViewModel _treeInfo;
    #endregion

    /// <summary>
    /// Drops all cloud-derived state and unbinds the document service, then on the UI thread
    /// empties the rows and raises GuestCollectionChanged and SharedDocumentInfoUpdated with null.
    /// The local contact tables are left untouched.
    /// </summary>
    private void ClearState()
    {
      _sharedDocumentInfo = null;
      _userProfile = null;
      TreeInfo = null;
      IsGuestAccount = false;
      CanInviteGuests = false;
      UpdateDocumentCloudService(null);

      // we can clear state while data erasing on UI SyncThread
      EnsureUIThread(() =>
      { 
        _guestsSource.Clear();
        GuestCollectionChanged?.Invoke(this, EventArgs.Empty);
        SharedDocumentInfoUpdated?.Invoke(this, _sharedDocumentInfo);
      });
    }

    private void EnsureUIThread(Action action)
    {
      // Control.Invoke blocks until the action has run on the UI thread; with no main form the
      // action runs on the calling thread.
      if (FTM.Shared.FTMApplicationContext.Instance?.MainForm?.InvokeRequired == true)
        FTM.Shared.FTMApplicationContext.Instance.MainForm.Invoke(action);
      else
        action();
    }

    private SharedDocumentInfo?SDIConvert(SharedDocumentInfoResponse sdir)
    {
      // A null response maps to null; the viewers are converted by VDIConvert.
      if (sdir == null)
        return null;
      return new SharedDocumentInfo(sdir.SyncId, sdir.DocName, sdir.ModifyDate, sdir.CreationDate, sdir.OwnerName, VDIConvert(sdir.Viewers), true);
    }

    /// <summary>
    /// Server statuses map as follows: Sharing with Accepted Ok gives Accepted, any other Sharing
    /// gives New, Removed gives NonAccepted, and a null or other status gives New. A null list
    /// stays null.
    /// </summary>
    private List<ViewerDocument> VDIConvert(List<ViewerDocumentSharing> sdir)
    {
      if (sdir == null)
        return null;
      return sdir.Select(item =>
      {
        var state = ViewerDocument.StatusEnum.New;
        if (item.Status != null)
        {
          switch (item.Status.Value)
          {
            case ViewerDocumentSharing.StatusEnum.Sharing:
              state = item.Accepted == ViewerDocumentSharing.AcceptedEnum.Ok ? ViewerDocument.StatusEnum.Accepted : ViewerDocument.StatusEnum.New;
              break;

            case ViewerDocumentSharing.StatusEnum.Removed:
              state = ViewerDocument.StatusEnum.NonAccepted;
              break;
          }
        }
        return new ViewerDocument(item.Email, item.Alias, item.DocViewedDate, item.AcceptedModify, state);
      }).ToList();
    }

    #region Optimistic guests methods

    /// <summary>
    /// For the same owner outside relink mode, every contact's sharing state is reset. The same
    /// owner in relink mode keeps everything, and a different owner deletes all data from the
    /// contact table.
    /// </summary>
    public void ResetGuestsList(bool isSameOwner, bool isRelinkMode = false)
    {
      if (isSameOwner)
      {
        if (!isRelinkMode)
        {
          ContactManager?.StopSharingAll();
        }
      }
      else
      {
        ContactManager?.DeleteDataFromTable();
      }
    }
    #endregion

    /// <summary>
    /// Gets the guest person ids.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<int> GetGuestPersonIDs() => ContactManager?.GetPersonIDs()?.Select(id => (int)id) ?? Enumerable.Empty<int>();

    public event EventHandler MatchStarted;
    public event EventHandler MatchCompleted;

    /// <summary>
    /// For the owner row the yourself person is set instead. For a guest, the contact's detail is
    /// linked to the person, and null unlinks it. A detail with no provider gets FamilyTreeMaker
    /// and a new Guid id. MatchStarted and MatchCompleted are raised only when a person id is
    /// given.
    /// </summary>
    public void SetMatchedPersonId(PersonViewModel guest, int? matchedPersonId)
    {
      if (guest.IsOwner)
      {
        SetOwnerMatchedPersonId(guest, matchedPersonId);
        return;
      }

      // contact processing
      var contactInfo = ContactManager?.GetDataObject((int)guest.ContactRecordId) as IDbContact;
      if (contactInfo?.ContactDetail == null)
      {
        return;
      }

      if (matchedPersonId.HasValue)
        MatchStarted?.Invoke(this, new EventArgs());

      contactInfo.ContactDetail.PersonID = (long?)matchedPersonId;
      if (guest.Provider == ContactProvider.None)
      {
        contactInfo.ContactDetail.Provider = ContactProvider.FamilyTreeMaker;
        contactInfo.ContactDetail.ProviderID = Guid.NewGuid().ToString();
      }
      contactInfo.ContactDetail.Save();

      UpdateGuestList();

      if (matchedPersonId.HasValue)
        MatchCompleted?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// A null id stores 0. The setter updates the owner only on a change, so the explicit update
    /// here also covers an unchanged id.
    /// </summary>
    private void SetOwnerMatchedPersonId(PersonViewModel guest, int? matchedPersonId)
    {
      YourselfPersonId = matchedPersonId ?? 0;
      UpdateOwnerWithPersonId(YourselfPersonId);
      UpdateGuestList();
      return;
    }

    /// <summary>
    /// Acts only when the event flag is false: it reloads the profile, runs a non-forced refresh,
    /// then refreshes the owner row. Each failure is swallowed, so the next step still runs.
    /// </summary>
    private async void CloudStateReporter_ProfileChanged(object sender, bool e)
    {
      if (!e)
      {
        try
        {
          var userProfile = await _cloudSyncService.GetUserProfileService()?.GetProfileAsync(CancellationToken.None);
          this._userProfile = userProfile;
        }
        catch (OperationCanceledException)
        {
          // ignored
        }
        catch (Exception)
        {
          // ignored
        }

        try
        {
          await this.Refresh();
        }
        catch (OperationCanceledException)
        {
          // ignored
        }
        catch (Exception)
        {
          // ignored
        }

        UpdateTreeOwner();
      }
    }

    private void UpdateTreeOwner()
    {
      EnsureUIThread(() =>
      {
        UpdateTreeOwnerImpl();
      });
    }

    private void UpdateTreeOwnerImpl()
    {
      if (_pvm != null)
      {
        IPersonName name = null;
        if (!string.IsNullOrEmpty(TreeInfo?.Owner))
        {
          name = _nameAuthority.ParseName(TreeInfo.Owner);
        }

        if (_userProfile != null && name == null)
        {
          name = new PersonName(_userProfile.FirstName, _userProfile.LastName, string.Empty);
        }

        _pvm.FTMPersonName = name;
        _pvm.PersonName = (name as IFormattableEx)?.ToString("R") ?? string.Empty;
        _pvm.PersonEmail = TreeInfo?.OwnerEmail ?? string.Empty;

        if (_userProfile != null && string.IsNullOrEmpty(_pvm.PersonEmail))
        {
          _pvm.PersonEmail = _userProfile.Email;
        }

        if (string.IsNullOrEmpty(_pvm.PersonEmail))
        {
          _pvm.PersonEmail = _cloudSyncService?.UserEmail ?? string.Empty;
        }
      }
    }

    /// <summary>
    /// The tree person is looked up on the calling thread and applied to the owner row on the UI
    /// thread. Ids of 0 or below, or invalid ids, unlink the owner row.
    /// </summary>
    private void UpdateOwnerWithPersonId(int personId)
    {
      IPerson treeOwnerPerson = null;
      if (personId > 0)
      {
        DataManager db = _workItem.Services.Get<IDataService>() as DataManager;
        if (db != null)
        {
          PersonID pid = (PersonID)personId;
          if (pid.IsValid)
          {
            treeOwnerPerson = db.People.Get(pid);
          }
        }
      }

      EnsureUIThread(() =>
      {
        UpdateOwnerWithPersonIdImpl(treeOwnerPerson);
      });

    }

    private void UpdateOwnerWithPersonIdImpl(IPerson person)
    {
      _pvm.UpdatePerson(person);
    }

    /// <summary>
    /// Gets the owner as PersonViewModel to use it as guest item in guest view.
    /// </summary>
    /// <returns></returns>
    public PersonViewModel GetTreeOwnerAsGuest()
    {
      return _pvm;
    }
    
    /// <summary>
    /// Opens the contact in the default app for its source. Google, Outlook and the new Outlook go
    /// through optional services and do nothing when absent; the Windows sources use new manager
    /// instances. Any exception is swallowed, and sources not listed do nothing.
    /// </summary>
    public void OpenAddressBook(ContactSources contactSource, string contactId)
    {
      try
      {
        switch (contactSource)
        {
          case ContactSources.Google:
            _workItem.Services.Get<IGoogleServices>()?.OpenContactsDefaultApp(contactId);
            break;
          case ContactSources.Outlook:
            _workItem.Services.Get<IOutlookContactsService>()?.OpenContactsDefaultApp(contactId);
            break;
          case ContactSources.Windows:
            new WindowsContacts.ContactManager().OpenContactsDefaultApp(contactId);
            break;
          case ContactSources.WindowsPeople:
            new WinPeopleContactManager().OpenContactsDefaultApp(contactId);
            break;
          case ContactSources.OutlookNew:
            _workItem.Services.Get<IOutlookNewContactsService>()?.OpenContactsDefaultApp(contactId);
            break;
        }
      }
      catch (Exception)
      {
      }
    }

    public event Action YourselfPersonIdChanged;
    /// <summary>
    /// The owner row, exposed by GetTreeOwnerAsGuest and never placed in _guestsSource.
    /// </summary>
    private PersonViewModel _pvm = new PersonViewModel(true, null);
    private NameAuthority _nameAuthority;
    /// <summary>
    /// Subscribes to person and fact saves of a newly added DataManager, so edits invalidate the id
    /// caches; ServicesOnRemoved detaches these handlers and clears the caches.
    /// </summary>
    private void ServicesAdded(object sender, DataEventArgs<object> dataEventArgs)
    {
      if (dataEventArgs.Data is IDataService)
      {
        DataManager db = dataEventArgs.Data as DataManager;
        if (db != null)
        {
          db.NextDB.DbPersonManager.Saved += Person_Saved;
          db.NextDB.DbFactManager.Saved += Fact_Saved;
        }
      }
    }

    private void ServicesOnRemoved(object sender, DataEventArgs<object> dataEventArgs)
    {
      if (dataEventArgs.Data is IDataService)
      {
        DataManager db = dataEventArgs.Data as DataManager;
        if (db != null)
        {
          db.NextDB.DbPersonManager.Saved -= Person_Saved;
          db.NextDB.DbFactManager.Saved -= Fact_Saved;
        }

        ResetLivingPeopleIDs();
      }
    }

    private void ResetLivingPeopleIDs()
    {
      _adultLivingOrHasEmailIDs = null;
      _adultLivingOrHasEmailIDsWithEmailsIDs = null;
    }

    private void Fact_Saved(object sender, DataEventArgs e)
    {
      _adultLivingOrHasEmailIDs = null;
      _adultLivingOrHasEmailIDsWithEmailsIDs = null;
    }

    private void Person_Saved(object sender, DataEventArgs e)
    {
      _adultLivingOrHasEmailIDs = null;
      _adultLivingOrHasEmailIDsWithEmailsIDs = null;
    }

    /// <summary>
    /// The getter reads the data manager's YourselfPerson, or PersonID.None as int without a data
    /// manager. The setter writes the setting only when it differs, then updates the owner row and
    /// raises YourselfPersonIdChanged.
    /// </summary>
    public int YourselfPersonId
    {
      get
      {
        DataManager dataManager = _workItem.Services.Get<IDataService>() as DataManager;
        return (int)(dataManager?.YourselfPerson ?? PersonID.None);
      }
      set
      {
        DataManager dataManager = _workItem.Services.Get<IDataService>() as DataManager;
        if (dataManager != null && dataManager.NextDB.DbSettingsManager.YourselfPerson != value)
        {
          dataManager.NextDB.DbSettingsManager.YourselfPerson = value;
          UpdateOwnerWithPersonId(value);
          YourselfPersonIdChanged?.Invoke();
        }
      }
    }

    /// <summary>
    /// Hooks the cloud state reporter: sharing-info signals refresh, connecting and disconnecting
    /// stop and start polling, and profile and maintenance changes are handled. Polling starts at
    /// once when the service is not in maintenance and the reporter is offline.
    /// </summary>
    private void InitSyncingSharedInfo()
    {
      _syncObj = new object();

      _cloudSyncService.CloudStateReporter.DocumentSharingInfoUpdated += DocumentSharingInfoUpdated;
      _cloudSyncService.CloudStateReporter.DocumentSharingInfoUpdatedByTimer += DocumentSharingInfoUpdatedByTimer;

      _cloudSyncService.CloudStateReporter.ConnectedToServer += CloudStateReporter_ConnectedToServer;
      _cloudSyncService.CloudStateReporter.DisconnectedFromServer += CloudStateReporter_DisconnectedFromServer;
      _cloudSyncService.CloudStateReporter.ProfileChanged += CloudStateReporter_ProfileChanged;
      _cloudSyncService.InMaintenanceChanged += CloudSyncService_InMaintenanceChanged;

      if (!_cloudSyncService.InMaintenance && !_cloudSyncService.CloudStateReporter.IsOnline)
      {
        StartSyncingSharedInfoByRequest();
      }
    }

    /// <summary>
    /// Reloads the profile, ignoring failures, then makes sure polling runs; this does nothing when
    /// a timer already exists.
    /// </summary>
    private async void DocumentSharingInfoUpdatedByTimer(object sender, EventArgs e)
    {
      try
      {
        var userProfile = await _cloudSyncService.GetUserProfileService()?.GetProfileAsync(CancellationToken.None);
        this._userProfile = userProfile;
      }
      catch (OperationCanceledException)
      {
        // ignored
      }
      catch (Exception)
      {
        // ignored
      }
      
      StartSyncingSharedInfoByRequest();
    }

    /// <summary>
    /// Under _syncObj at most one timer exists. It fires DocumentSharingInfoUpdated every 60000 ms
    /// on a thread-pool thread until it is stopped.
    /// </summary>
    private void StartSyncingSharedInfoByRequest()
    {
      lock (_syncObj)
      {
        if (_stateReporterDownWatchTimer == null)
        {
          _stateReporterDownWatchTimer = new System.Timers.Timer(_sharedStateCheckingPeriodMs);
          _stateReporterDownWatchTimer.Elapsed += DocumentSharingInfoUpdated;
          _stateReporterDownWatchTimer.AutoReset = true;
          _stateReporterDownWatchTimer.Start();
        }
      }
    }

    /// <summary>
    /// Under the same lock the handler is detached and the timer stopped and disposed. The field is
    /// set to null in finally even if Dispose throws, so a later start creates a new timer.
    /// </summary>
    private void StopSyncingSharedInfoByRequests()
    {
      lock (_syncObj)
      {
        if (_stateReporterDownWatchTimer == null)
        {
          return;
        }
        _stateReporterDownWatchTimer.Elapsed -= DocumentSharingInfoUpdated;
        _stateReporterDownWatchTimer.Stop();

        try
        {
          _stateReporterDownWatchTimer.Dispose();
        }
        catch (Exception)
        {
          // ignored
        }
        finally
        {
          _stateReporterDownWatchTimer = null;
        }
      }
    }

    /// <summary>
    /// Entering maintenance stops polling when a timer runs; otherwise polling starts when the
    /// reporter is offline.
    /// </summary>
    private void CloudSyncService_InMaintenanceChanged(object sender, bool e)
    {
      if (e && _stateReporterDownWatchTimer != null)
      {
        StopSyncingSharedInfoByRequests();
      }
      else if (!_cloudSyncService.CloudStateReporter.IsOnline)
      {
        StartSyncingSharedInfoByRequest();
      }
    }

    private void CloudStateReporter_DisconnectedFromServer(object sender, EventArgs e)
    {
      StartSyncingSharedInfoByRequest();
    }

    private void CloudStateReporter_ConnectedToServer(object sender, EventArgs e)
    {
      StopSyncingSharedInfoByRequests();
    }

    /// <summary>
    /// Forced refresh, called from reporter events and from timer threads. Being async void, it
    /// swallows all exceptions.
    /// </summary>
    private async void DocumentSharingInfoUpdated(object sender, EventArgs e)
    {
      try
      {
        await this.Refresh(true);
      }
      catch (OperationCanceledException)
      {
        // ignored
      }
      catch (Exception)
      {
        // ignored
      }
    }

    /// <summary>
    /// When a profile is cached, email is its address and phone is the empty string; otherwise both
    /// are null and the result is false.
    /// </summary>
    public bool GetProfileInfo(out string email, out string phone)
    {
      email = phone = null;
      if (_userProfile != null)
      {
        email = _userProfile.Email;
        phone = string.Empty;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Cached after the first successful load. When the person manager is not an
    /// IExtendedDbPersonManager the result is empty, and loading is tried again on the next call.
    /// </summary>
    public IEnumerable<int> GetAdultLivingOrHasEmailIDs()
    {
      if (_adultLivingOrHasEmailIDs == null)
      {
        if ((this._workItem?.Services?.Get<IDataService>() as DataManager)?.NextDB?.DbPersonManager is IExtendedDbPersonManager squeryDb)
        {
          _adultLivingOrHasEmailIDs = squeryDb.GetAdultLivingOrHasEmailIDs();
        }
      }

      return _adultLivingOrHasEmailIDs ?? Enumerable.Empty<int>();
    }

    /// <summary>
    /// Depends on the first cache and does not load it; when that cache is null or empty, it
    /// returns empty without caching. Otherwise it keeps the ids returned as keys for facts of type
    /// 50, and an empty result is not cached.
    /// </summary>
    public IEnumerable<int> GetAdultLivingOrHasEmailIDsWithEmailsOnly()
    {
      if (_adultLivingOrHasEmailIDsWithEmailsIDs == null)
      {
        if (this._adultLivingOrHasEmailIDs == null || !_adultLivingOrHasEmailIDs.Any())
        {
          return Enumerable.Empty<int>();
        }

        var factManager = (this._workItem?.Services?.Get<IDataService>() as DataManager)?.NextDB?.DbFactManager;
        if (factManager == null)
        {
          return Enumerable.Empty<int>();
        }

        IDictionary<int, IEnumerable<IDbFact>> factsForPeople = factManager.GetFactsForPeople(_adultLivingOrHasEmailIDs, (IList<int>)new List<int> { 50 }, false);
        if (factsForPeople != null && factsForPeople.Any())
        {
          _adultLivingOrHasEmailIDsWithEmailsIDs = factsForPeople.Select(x => x.Key).ToList();
        }
      }

      return _adultLivingOrHasEmailIDsWithEmailsIDs ?? Enumerable.Empty<int>();
    }

    /// <summary>
    /// Same rules as the local function in UpdateGuest: a valid email that no contact uses yet,
    /// Person contacts only, and a commit only after a successful save.
    /// </summary>
    private bool UpdateCurrentContactEmail(long contactRecordId, string email)
    {
      if (!Utils.IsValidMail(email) || ContactManager.ContainsInvitationSource(email))
      {
        return false;
      }

      if (ContactManager.GetDataObject((int)contactRecordId) is IDbContact dbContact &&
          dbContact.InvitationSourceType == InvitationSourcesType.Person)
      {
        dbContact.InvitationSource = email;
        var saved = dbContact.Save();
        if (saved)
        {
          ContactManager.CommitChangesNow();
        }

        return saved;
      }

      return false;
    }
  }
}
