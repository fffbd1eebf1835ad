/*
 * Gathers contacts from up to five sources and presents them as one observable, grouped list of
 * ContactViewModel items for choosing guests. A shared Contacter loads and releases each source.
 * The collection listens to the Contacter's property changes and calls the matching Add or Release
 * method, so the Include commands only need to toggle the Contacter. AddContacts records the raw
 * items by provider ID and builds view models through a cache keyed per source. It then appends
 * new ones to Items and marks those the sharing service already lists as guests. Release undoes
 * the same steps for one source, and a handler on each item keeps SelectedCount current.
 */
namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    using Microsoft.Practices.CompositeUI;
    using MyFamily.Shared.Contacts;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;
    using FTM.UI.Common.Services;
    using GoogleContacts;
    using OutlookContacts;
    using WindowsContacts;
    using WinPeopleContacts;
    using OutlookNewContacts;
    using MyFamily.Shared.Interfaces;
    using FTM.UI.Common.ValidationRules;
    using FTM.Shared.ViewModels;

    public class ImportedContactCollection : ViewModelBase
    {
        /// <summary>
        /// Used only to look up the sharing service when refreshing check marks; may be null, in
        /// which case the lookup yields no service.
        /// </summary>
        private readonly WorkItem _workItem;
        /// <summary>
        /// Raw contact items keyed by ProviderID across all sources. The first item seen for an ID
        /// is kept, and later items with the same ID are ignored.
        /// </summary>
        private readonly Dictionary<string, IContactItem> _sourceContacts;
        /// <summary>
        /// Set while ResetSelectionState clears selections, so Item_PropertyChanged skips its
        /// recount once per item.
        /// </summary>
        private bool _lockSelectionHandler;
        /// <summary>
        /// Shared loader that holds each source's results; its property change notices drive the
        /// Add and Release methods below.
        /// </summary>
        private Contacter _contacter;
        /// <summary>
        /// Per-source flags recording that this collection has already added that source's
        /// contacts. The Add methods return early when their flag is set, so a repeated notice
        /// cannot add twice; the Release methods clear them.
        /// </summary>
        private bool _hasGoogleContacts;
        private bool _hasOutlookContacts;
        private bool _hasWindowsContacts;
        private bool _hasWindowsPeople;
        private bool _hasOutlookNewContacts;

        /// <summary>
        /// Raised with the new count whenever an item's IsSelected changes, except during
        /// ResetSelectionState.
        /// </summary>
        public event EventHandler<int> SelectedCountChanged;
        /// <summary>
        /// Raised after any source is added or released, after Items has already been updated.
        /// </summary>
        public event EventHandler ContactsChanged;

        /// <summary>
        /// Cache for Contacts, enables Contacts to not only have single instance per source,
        /// but also, items could be removed from the General collection without resulting in a race condition
        /// against the resource cleanup (released gets flagged in the Contact ViewModel and later,
        /// a re-inclusion of items will not be possible).
        /// </summary>
        private IDictionary<string, ContactViewModel> _contactCache = new Dictionary<string, ContactViewModel>();

        /// <summary>
        /// Quick cached keys per source
        /// </summary>
        private Dictionary<ContactSources, IList<string>> _keysCached = new Dictionary<ContactSources, IList<string>>();

        /// <summary>
        /// In group-name mode, view models of contacts with no memberships, kept across calls and
        /// sources; each AddContacts call feeds all of them again and AddToItems filters out those
        /// already shown.
        /// </summary>
        private HashSet<ContactViewModel> _unGroupedContacts = new HashSet<ContactViewModel>();

        /// <summary>
        /// Mirrors the membership of Items so AddToItems can test for duplicates without scanning
        /// the observable collection.
        /// </summary>
        private HashSet<ContactViewModel> _itemHash = new HashSet<ContactViewModel>();

        /// <summary>
        /// In group-name mode, maps each membership name to the view models placed in that group;
        /// the same list instance is handed to the view models as their current group.
        /// </summary>
        private Dictionary<string, List<ContactViewModel>> _groupListDict = new Dictionary<string, List<ContactViewModel>>();

        /// <summary>
        /// Grouping is fixed for the instance's lifetime, so the cache keys and group description
        /// chosen here never change.
        /// </summary>
        public ImportedContactCollection(WorkItem workItem, Contacter googleContacter, ContactGrouping grouping = ContactGrouping.Default)
        {
            this._workItem = workItem;
            this.Grouping = grouping;
            this._contacter = googleContacter;

            // Subscribed before the initial adds below. Later loads and releases reach this
            // collection through that handler, while results already present are picked up by the
            // checks that follow.
            this._contacter.PropertyChanged += _googleContacter_PropertyChanged;

            _sourceContacts = new Dictionary<string, IContactItem>();
            
            // Items must exist and have its CollectionChanged handler attached before any contacts
            // are added, so every added view model gets its PropertyChanged subscription.
            this.Items = new ObservableCollection<ContactViewModel>();
            Items.CollectionChanged += Items_CollectionChanged;
            // The default view of Items groups by GroupName in group-name mode and by Letter
            // otherwise; any ContactGrouping other than GroupName falls to Letter.
            CollectionViewSource.GetDefaultView(this.Items).GroupDescriptions.Add(grouping == FTM.UI.Common.ContactGrouping.GroupName ? new PropertyGroupDescription("GroupName") : (GroupDescription)new PropertyGroupDescription("Letter"));

            // The Contacter may already hold results when this is constructed. Its change notice
            // for those has already passed, so each loaded source is added here directly.
            if (_contacter.HasGoogleContacts)
            {
                // Add Google Contact results loaded prior to this call
                AddGoogleContacts();
            }

            if (_contacter.HasOutlookContacts)
            {
                // Add Outlook Contact results loaded prior to this call
                AddOutlookContacts();
            }

            if (_contacter.HasWindowsContacts)
            {
                // Add Windows Contact results loaded prior to this call
                AddWindowsContacts();
            }

            if (_contacter.HasWindowsPeople)
            {
                // Add Windows People Contact results loaded prior to this call
                AddWindowsPeopleContacts();
            }

            if (_contacter.HasOutlookNewContacts)
            {
                // Add Outlook New Contact results loaded prior to this call
                AddOutlookNewContacts();
            }
        }

        /// <summary>
        /// Adds or releases a source's contacts as the contacter loads or releases them, and
        /// forwards its change notices. This works only because the contacter raises the same
        /// property names used here.
        /// </summary>
        private void _googleContacter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HasGoogleContacts))
            {
                if (_contacter.HasGoogleContacts) AddGoogleContacts(); else ReleaseGoogleContacts();
                RaisePropertyChanged(nameof(HasGoogleContacts));
            }

            if (e.PropertyName == nameof(HasOutlookContacts))
            {
                if (_contacter.HasOutlookContacts) AddOutlookContacts(); else ReleaseOutlookContacts();
                RaisePropertyChanged(nameof(HasOutlookContacts));
            }

            if (e.PropertyName == nameof(HasWindowsContacts))
            {
                if (_contacter.HasWindowsContacts) AddWindowsContacts(); else ReleaseWindowsContacts();
                RaisePropertyChanged(nameof(HasWindowsContacts));
            }

            if (e.PropertyName == nameof(HasWindowsPeople))
            {
                if (_contacter.HasWindowsPeople) AddWindowsPeopleContacts(); else ReleaseWindowsPeopleContacts();
                RaisePropertyChanged(nameof(HasWindowsPeople));
            }

            if (e.PropertyName == nameof(HasOutlookNewContacts))
            {
                if (_contacter.HasOutlookNewContacts) AddOutlookNewContacts(); else ReleaseOutlookNewContacts();
                RaisePropertyChanged(nameof(HasOutlookNewContacts));
            }
        }

        /// <summary>
        /// These properties read straight through to the Contacter, so they report what the loader
        /// holds, not whether this collection has added it; they return false when no Contacter is
        /// set.
        /// </summary>
        public bool HasGoogleContacts
        {
            get
            {
                return _contacter?.HasGoogleContacts ?? false;
            }
        }

        public bool HasOutlookContacts
        {
            get
            {
                return _contacter?.HasOutlookContacts ?? false;
            }
        }

        public bool HasWindowsContacts
        {
            get
            {
                return _contacter?.HasWindowsContacts ?? false;
            }
        }

        public bool HasWindowsPeople
        {
            get
            {
                return _contacter?.HasWindowsPeople ?? false;
            }
        }

        public bool HasOutlookNewContacts
        {
            get
            {
                return _contacter?.HasOutlookNewContacts ?? false;
            }
        }

        /// <summary>
        /// Reports whether the Windows People source can be used on this system, independent of
        /// whether any people contacts are loaded.
        /// </summary>
        public bool VisibleWindowsPeople
        {
            get
            {
                return WinPeopleContactManager.IsCompatibleWinVersion;
            }
        }

        public ContactGrouping Grouping { get; }

        public ObservableCollection<ContactViewModel> Items { get; }

        /// <summary>
        /// Recomputed by Item_PropertyChanged and set to zero by ResetSelectionState.
        /// </summary>
        public int SelectedCount { get; private set; }

        public ICommand IncludeGoogleContactsCommand
        {
            get
            {
                // Get returns null for this name until a command is stored, so CreateCommand is
                // reached only then.
                return this.Get<ICommand>("IncludeGoogleContactsCommand") ?? this.CreateCommand(IncludeGoogleContactsExecute, "IncludeGoogleContactsCommand"); ;
            }
        }

        /// <summary>
        /// Toggles the Google source on the Contacter. The collection itself changes only when the
        /// Contacter raises its HasGoogleContacts notice, which routes to AddGoogleContacts or
        /// ReleaseGoogleContacts.
        /// </summary>
        private void IncludeGoogleContactsExecute()
        {
            if (_contacter == null) return;

            if (_contacter.HasGoogleContacts)
            {
                _contacter.ReleaseGoogleContacts();
            }
            else
            {
                _contacter.GetGoogleContacts(default);
            }

            // Raised here regardless of whether the Contacter's own notice has already run.
            RaisePropertyChanged(nameof(HasGoogleContacts));
        }

        /// <summary>
        /// Adds the Contacter's Google results once. Any exception, including cancellation, is
        /// swallowed before the flag is set, so a failed add leaves the flag false and a later
        /// notice or construction retries it.
        /// </summary>
        public void AddGoogleContacts()
        {
            // Check if already added
            if (_hasGoogleContacts)
                return;

            try
            {
                // Google results may contain both contacts and groups, which is why the wider
                // IContactItem type is used rather than IContact.
                AddContacts(_contacter.GoogleContacts.OfType<IContactItem>(), ContactSources.Google);
                RaisePropertyChanged(nameof(HasGoogleContacts));
                // An empty source still sets the flag, because AddContacts returns normally when
                // given no items.
                _hasGoogleContacts = true;
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public void ReleaseGoogleContacts()
        {
            // Items are matched by their recorded source. Raw dictionary entries are matched by
            // concrete type: Google contact and group models here.
            RemoveFromSourceDictionaryAndItems(c => c.Source == ContactSources.Google, c => c is GoogleContacts.People.Model.GoogleContact || c is GoogleContacts.People.Model.GoogleGroup, ContactSources.Google);

            // Raised even when the source had nothing to remove.
            ContactsChanged?.Invoke(this, EventArgs.Empty);
            _hasGoogleContacts = false;
        }

        public ICommand IncludeOutlookContactsCommand
        {
            get
            {
                return this.Get<ICommand>("IncludeOutlookContactsCommand") ?? this.CreateCommand(IncludeOutlookContactsExecute, "IncludeOutlookContactsCommand"); ;
            }
        }

        /// <summary>
        /// Unlike the Google and Outlook New commands, this does not raise a property notice
        /// itself; the Contacter's notice does so through the handler.
        /// </summary>
        private void IncludeOutlookContactsExecute()
        {
            if (_contacter == null) return;

            if (_contacter.HasOutlookContacts)
            {
                _contacter.ReleaseOutlookContacts();
            }
            else
            {
                _contacter.GetOutlookContacts(default);
            }

        }

        public void AddOutlookContacts()
        {
            // Check if already added
            if (_hasOutlookContacts)
                return;

            try
            {
                // Outlook results are filtered to IContact, so any group items in that collection
                // are not added.
                AddContacts(_contacter.OutlookContacts.OfType<IContact>(), ContactSources.Outlook);
                RaisePropertyChanged(nameof(HasOutlookContacts));
                _hasOutlookContacts = true;

            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public void ReleaseOutlookContacts()
        {
            RemoveFromSourceDictionaryAndItems(c => c.Source == ContactSources.Outlook, c => c is OutlookContacts.OutlookContact, ContactSources.Outlook);

            ContactsChanged?.Invoke(this, EventArgs.Empty);
            _hasOutlookContacts = false;
        }

        public ICommand IncludeWindowsContactsCommand
        {
            get
            {
                return this.Get<ICommand>("IncludeWindowsContactsCommand") ?? this.CreateCommand(IncludeWindowsContactsExecute, "IncludeWindowsContactsCommand"); ;
            }
        }

        private void IncludeWindowsContactsExecute()
        {
            if (_contacter == null) return;

            if (_contacter.HasWindowsContacts)
            {
                _contacter.ReleaseWindowsContacts();
            }
            else
            {
                _contacter.GetWindowsContacts(default);
            }
        }

        public void AddWindowsContacts()
        {
            // Check if already added
            if (_hasWindowsContacts)
                return;

            try
            {
                AddContacts(_contacter.WindowsContacts.OfType<IContactItem>(), ContactSources.Windows);
                RaisePropertyChanged(nameof(HasWindowsContacts));
                _hasWindowsContacts = true;

            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public void ReleaseWindowsContacts()
        {
            RemoveFromSourceDictionaryAndItems(c => c.Source == ContactSources.Windows, c => c is WindowsContacts.WindowsContact, ContactSources.Windows);

            ContactsChanged?.Invoke(this, EventArgs.Empty);
            _hasWindowsContacts = false;
        }

        public ICommand IncludeWindowsPeopleCommand
        {
            get
            {
                return this.Get<ICommand>("IncludeWindowsPeopleCommand") ?? this.CreateCommand(IncludeWindowsPeopleExecute, "IncludeWindowsPeopleCommand"); ;
            }
        }

        private void IncludeWindowsPeopleExecute()
        {
            if (_contacter == null) return;

            if (_contacter.HasWindowsPeople)
            {
                _contacter.ReleaseWindowsPeopleContacts();
            }
            else
            {
                _contacter.GetWindowsPeopleContacts(default);
            }
        }

        public void AddWindowsPeopleContacts()
        {
            // Check if already added
            if (_hasWindowsPeople)
                return;

            try
            {
                AddContacts(_contacter.WindowsPeopleContacts.OfType<IContactItem>(), ContactSources.WindowsPeople);
                RaisePropertyChanged(nameof(HasWindowsPeople));
                _hasWindowsPeople = true;

            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public void ReleaseWindowsPeopleContacts()
        {
            RemoveFromSourceDictionaryAndItems(c => c.Source == ContactSources.WindowsPeople, c => c is WinPeopleContacts.Model.PeopleContact, ContactSources.WindowsPeople);

            ContactsChanged?.Invoke(this, EventArgs.Empty);
            _hasWindowsPeople = false;
        }

        public ICommand IncludeOutlookNewContactsCommand
        {
            get
            {
                return this.Get<ICommand>("IncludeOutlookNewContactsCommand") ?? this.CreateCommand(IncludeOutlookNewContactsExecute, "IncludeOutlookNewContactsCommand"); ;
            }
        }

        private void IncludeOutlookNewContactsExecute()
        {
            if (_contacter == null) return;

            if (_contacter.HasOutlookNewContacts)
            {
                _contacter.ReleaseOutlookNewContacts();
            }
            else
            {
                _contacter.GetOutlookNewContacts(default);
            }

            RaisePropertyChanged(nameof(HasOutlookNewContacts));
        }

        public void AddOutlookNewContacts()
        {
            // Check if already added
            if (_hasOutlookNewContacts)
                return;

            try
            {
                AddContacts(_contacter.OutlookNewContacts.OfType<IContact>(), ContactSources.OutlookNew);
                RaisePropertyChanged(nameof(HasOutlookNewContacts));
                _hasOutlookNewContacts = true;

            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public void ReleaseOutlookNewContacts()
        {
            RemoveFromSourceDictionaryAndItems(c => c.Source == ContactSources.OutlookNew, c => c is OutlookNewContacts.OutlookNewContact, ContactSources.OutlookNew);
            
            ContactsChanged?.Invoke(this, EventArgs.Empty);
            _hasOutlookNewContacts = false;
        }

        /// <summary>
        /// Clears every item's IsSelected with the handler locked, so SelectedCount is not
        /// recomputed once per item; SelectedCountChanged is not raised here.
        /// </summary>
        public void ResetSelectionState()
        {
            this._lockSelectionHandler = true;
            foreach (var item in this.Items)
            {
                item.IsSelected = false;
            }
            this._lockSelectionHandler = false;
            // Set after the lock is released. Because every item was just cleared, zero matches
            // what a recount would give.
            this.SelectedCount = 0;
        }

        /// <summary>
        /// Requests Windows contacts through the same toggle the command uses, so the result
        /// arrives through the Contacter's change notice.
        /// </summary>
        public void LoadDefaultContacts()
        {
            IncludeWindowsContactsExecute();
        }

        /// <summary>
        /// Returns a new list of the raw items from all loaded sources, so later adds or releases
        /// do not change the caller's copy.
        /// </summary>
        public IList<IContactItem> GetSourceCollection()
        {
            return _sourceContacts.Values.ToList();
        }

        /// <summary>
        /// Looks up a raw item by ProviderID and returns null when it is absent.
        /// </summary>
        public IContactItem GetContactByID(string key)
        {
            if(_sourceContacts.TryGetValue(key, out var contacts))
            {
                return contacts;
            }
            return null;
        }

        /// <summary>
        /// Returns one cached view model per distinct key, so the same contact and email string
        /// from the same source yields the same instance on every add. The cache entry is also
        /// recorded under its source so a release can drop it.
        /// </summary>
        private ContactViewModel GetOrCreateContactViewModel(IContact contact, string email, ContactSources source, string groupName = null, IEnumerable<ContactViewModel> currentGroup = null)
        {
            // The key has no group name. For example, a contact in groups "Family" and "Work" with
            // the same emails maps to one key and one view model, built with the first
            // membership's group name and list.
            var key = $"{source} {"contact"}:{email}_{contact.Name?.DisplayName} | {contact.Provider}:{contact.ProviderID} | {Grouping}";
            if (_contactCache.TryGetValue(key, out var viewModel))
            {
                return viewModel;
            }
            else
            {
                // The new view model is stored before its key is listed under the source, so a
                // release after this call finds and removes it.
                _contactCache[key] = new ContactViewModel(contact, email, Grouping, source, groupName, currentGroup);
                if(!_keysCached.TryGetValue(source, out var keyCached))
                {
                    keyCached = new List<string>();
                    _keysCached[source] = keyCached;
                }

                keyCached.Add(key);
                return _contactCache[key];
            }
        }

        /// <summary>
        /// Group items get their own key form, with "group:" and no email, so they cannot collide
        /// with a contact key from the same source.
        /// </summary>
        private ContactViewModel GetOrCreateContactViewModel(IContactGroup contactGroup, ContactSources source)
        {
            var key = $"{source} group: {contactGroup.Name} | {contactGroup.Provider}:{contactGroup.ProviderID}";
            if (_contactCache.TryGetValue(key, out var viewModel))
            {
                return viewModel;
            }
            else
            {
                if (!_keysCached.TryGetValue(source, out var keyCached))
                {
                    keyCached = new List<string>();
                    _keysCached[source] = keyCached;
                }

                keyCached.Add(key);

                // The assignment expression both stores the new view model and returns it.
                return _contactCache[key] = new ContactViewModel(contactGroup, source);
            }
        }

        /// <summary>
        /// Turns one source's items into view models and shows them. In default mode, groups come
        /// first in name order, then contacts in display-name order. In group-name mode, contacts
        /// are placed in membership groups or the ungrouped set, and group items are not turned
        /// into view models.
        /// </summary>
        private void AddContacts(IEnumerable<IContactItem> contacts, ContactSources source)
        {
            // An address counts only if it is non-empty and passes the shared email validation
            // rule.
            bool isEmailValid(string email)
            {
                return !string.IsNullOrEmpty(email) && EmailValidationRule.IsEmailAddressValid(email);
            }

            // Callers pass OfType queries, so each Any and foreach below re-enumerates the
            // Contacter's collection.
            if (contacts == null || !contacts.Any()) return;

            foreach (var contact in contacts)
            {
                // A null ProviderID makes this lookup throw; the Add methods catch it and leave
                // their loaded flag unset.
                if (!_sourceContacts.ContainsKey(contact.ProviderID))
                {
                    _sourceContacts.Add(contact.ProviderID, contact);
                }
            }

            // The items with groups need to be processed differently than for whom we will not process by group
            var addingContactsViewModels = new HashSet<ContactViewModel>();

            // The new view models for this call are collected in a set, so one instance returned
            // twice from the cache is shown only once.
            if (Grouping == ContactGrouping.Default)
            {
                if (contacts.OfType<IContactGroup>().Any())
                {
                    // add id of all groups first
                    foreach (var contactGroup in contacts.OfType<IContactGroup>().OrderBy(x => x.Name))
                    {
                        addingContactsViewModels.Add(GetOrCreateContactViewModel(contactGroup, source));
                    }
                }

                if (contacts.OfType<IContact>().Any())
                {
                    // go through all contacts and create viewmodels
                    foreach (var contact in contacts.OfType<IContact>().OrderBy(x => x.Name?.DisplayName))
                    {
                        var hasEmail = false;
                        // A contact with several valid addresses gets a single view model for all
                        // of them.
                        if (contact.EmailAddresses?.Any() ?? false)
                        {
                            var emails = contact.EmailAddresses.Select(x => x.Address).Where(email => isEmailValid(email));

                            if (emails != null && emails.Any())
                            {
                                var emailString = String.Join(", ", emails);
                                addingContactsViewModels.Add(GetOrCreateContactViewModel(contact, emailString, source));
                                hasEmail = true;
                            }
                        }

                        // A contact with no addresses, or none that pass validation, still appears
                        // once with an empty email.
                        if (!hasEmail)
                        {
                            // add only one time no mail addresses
                            addingContactsViewModels.Add(GetOrCreateContactViewModel(contact, String.Empty, source));
                        }

                    }
                }
            }


            else if (contacts.OfType<IContact>().Any())
            {
                // go through all contacts and create viewmodels
                foreach (var contact in contacts.OfType<IContact>().OrderBy(x => x.Name?.DisplayName))
                {
                    // Each membership is processed separately, so a contact in two groups is
                    // appended to both group lists.
                    if (contact.Memberships?.Any() ?? false)
                    {
                        foreach (var membership in contact.Memberships)
                        {
                            // Group lists are created on first use of a membership name and
                            // persist until a release empties them.
                            if (!_groupListDict.TryGetValue(membership.Name, out var currentGroup))
                            {
                                currentGroup = new List<ContactViewModel>();
                                _groupListDict.Add(membership.Name, currentGroup);
                            }

                            var emailInserted = false;
                            ContactViewModel viewmodel = null;
                            if (contact.EmailAddresses?.Any() ?? false)
                            {
                                var emailsRaw = contact.EmailAddresses.Select(x => x.Address);

                                var emails = emailsRaw.Where(email => isEmailValid(email));

                                if (emails != null && emails.Any())
                                {
                                    var emailString = String.Join(", ", emails);
                                    viewmodel = GetOrCreateContactViewModel(contact, emailString, source, membership.Name, currentGroup);
                                    // Appended even if this instance is already in the list, so
                                    // one group can hold the same view model twice when the add
                                    // runs again for this source.
                                    currentGroup.Add(viewmodel);

                                    if (!addingContactsViewModels.Contains(viewmodel))
                                    {
                                        addingContactsViewModels.Add(viewmodel);
                                    }
                                    emailInserted = true;
                                }
                            }

                            // Reached when the contact has no addresses or none pass validation,
                            // giving one empty-email entry per membership.
                            if (!emailInserted)
                            {
                                // add only one time no mail addresses
                                viewmodel = GetOrCreateContactViewModel(contact, String.Empty, source, membership.Name, currentGroup);
                                currentGroup.Add(viewmodel);
                                if (!addingContactsViewModels.Contains(viewmodel))
                                {
                                    addingContactsViewModels.Add(viewmodel);
                                }
                            }
                        }
                    }
                    else
                    {
                        var emailInserted = false;
                        if (contact.EmailAddresses?.Any() ?? false)
                        {
                            var emailsRaw = contact.EmailAddresses.Select(x => x.Address);

                            var emails = emailsRaw.Where(email => isEmailValid(email));
                            if (emails != null && emails.Any())
                            {
                                var emailString = String.Join(", ", emails);
                                // Ungrouped contacts share the _unGroupedContacts set as their
                                // current group.
                                var viewmodel = GetOrCreateContactViewModel(contact, emailString, source, null, _unGroupedContacts);
                                if (!_unGroupedContacts.Contains(viewmodel))
                                {
                                    _unGroupedContacts.Add(viewmodel);
                                    emailInserted = true;
                                }
                            }
                        }

                        // Also reached when a view model with valid emails was already in the
                        // ungrouped set, since the flag is only set on a first insert; the
                        // empty-email view model uses a different key.
                        if (!emailInserted)
                        {
                            // add only one time no mail addresses
                            var viewmodel = GetOrCreateContactViewModel(contact, String.Empty, source, null, _unGroupedContacts);
                            if (!_unGroupedContacts.Contains(viewmodel))
                            {
                                _unGroupedContacts.Add(viewmodel);
                            }
                        }
                    }
                }

                // add items in this contacts
                foreach (var item in _unGroupedContacts)
                {
                    // Feeds every ungrouped view model gathered so far, including those from other
                    // sources, into this call's additions; AddToItems skips any already shown.
                    if (!addingContactsViewModels.Contains(item))
                    {
                        addingContactsViewModels.Add(item);
                    }
                }
            }

            // Items is updated before check marks are refreshed, so the refresh sees the new view
            // models.
            this.AddToItems(addingContactsViewModels);

            // Rechecks every item, not only the new ones, against the sharing service's current
            // guest list.
            UpdateContactsCheckMark();

            this.ContactsChanged?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Appends only view models not already tracked in _itemHash, keeping Items free of
        /// duplicates; each append raises CollectionChanged and hooks the item's PropertyChanged.
        /// </summary>
        private void AddToItems(IEnumerable<ContactViewModel> contacts)
        {
            foreach (var contact in contacts)
            {
                if (!_itemHash.Contains(contact))
                {
                    _itemHash.Add(contact);
                    Items.Add(contact);
                }
            }
        }

        /// <summary>
        /// Public so callers can refresh marks after the guest list changes. It relies on the
        /// sharing service registered with the WorkItem implementing ITreeVaultSharingService.
        /// </summary>
        public void UpdateContactsCheckMark()
        {
            ITreeVaultSharingService service = (ITreeVaultSharingService)this._workItem?.Services.Get<ITreeVaultSharingBaseService>();

            foreach (var contactViewModel in Items)
            {
                if (contactViewModel.Contact != null)
                {
                    // Contacts are matched by provider and provider ID. View models without a
                    // Contact fall back to matching by their address, and those with neither are
                    // left unchanged.
                    contactViewModel.IsChecked = service.ContainsGuest(contactViewModel.Contact.Provider, contactViewModel.Contact.ProviderID);
                }
                else if (!string.IsNullOrEmpty(contactViewModel.Address))
                {
                    contactViewModel.IsChecked = service.ContainsGuest(contactViewModel.Address);
                }
            }
        }

        /// <summary>
        /// Keeps exactly one PropertyChanged subscription on each item while it is in Items.
        /// </summary>
        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems?.Count > 0)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    // Unsubscribing first means an item re-added after a release is not subscribed
                    // twice.
                    item.PropertyChanged -= Item_PropertyChanged;
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }

            if (e.OldItems?.Count > 0)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    // Removed items stop reporting selection changes, so released view models
                    // cannot change SelectedCount.
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Recounts selections by a full scan of Items whenever any item's IsSelected changes, then
        /// reports the new count.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this._lockSelectionHandler)
                return;

            if (e.PropertyName == nameof(ContactViewModel.IsSelected))
            {
                this.SelectedCount = this.Items.Where(i => i.IsSelected).Count();
                this.SelectedCountChanged?.Invoke(this, SelectedCount);
            }
        }

        /// <summary>
        /// Undoes AddContacts for one source across every structure it touched: visible items, raw
        /// dictionary, ungrouped set, item hash, group lists and cache. Items are matched with the
        /// first predicate and raw entries with the second.
        /// </summary>
        private void RemoveFromSourceDictionaryAndItems(Predicate<ContactViewModel> predicateForItems, Predicate<IContactItem> predicateForDictionary, ContactSources source)
        {
            // The matches are copied to an array first, because removing from Items while
            // enumerating it would throw.
            foreach (var item in this.Items.Where(c => predicateForItems(c)).ToArray())
            {
                this.Items.Remove(item);
            }

            // Get items with same source
            foreach (var itemId in _sourceContacts.Where(c => predicateForDictionary(c.Value)).Select(c => c.Key).ToArray())
            {
                // Removes only entries whose raw type matches. A raw entry from another source
                // that shares a ProviderID stays in place.
                _sourceContacts.Remove(itemId);
            }

            // The hash is cleared to match Items, so a later add can show these view models again.
            _unGroupedContacts.RemoveWhere(predicateForItems);

            _itemHash.RemoveWhere(predicateForItems);

            // remove items from group dictionary
            foreach (var groupName in _groupListDict.Keys)
            {
                // Only the lists are changed here, not the dictionary, so iterating its keys is
                // allowed.
                _groupListDict[groupName].RemoveAll(predicateForItems);
            }
            // Groups left empty are dropped, so a later group-name add starts them fresh.
            foreach (var groupNameToRemove in _groupListDict.Where(x => x.Value.Count == 0).Select(x => x.Key).ToArray())
            {
                _groupListDict.Remove(groupNameToRemove);
            }
            // Dropping this source's cache keys forces new view models on a later add, rather than
            // reuse of the released ones.
            if (_keysCached.TryGetValue(source, out var keys))
            {
                foreach (var key in keys)
                {
                    _contactCache.Remove(key);
                }
                _keysCached.Remove(source);
            }
         }
    }
}
