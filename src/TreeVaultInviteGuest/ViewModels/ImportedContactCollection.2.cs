/*
 * Gathers contacts from Google, Outlook and Windows and flattens them into one grouped list of
 * selectable entries, one entry per contact and email address. Each source has a toggle command.
 * If that source is already loaded, the command removes its entries from both the raw contact list
 * and Items; if not, it fetches the contacts and appends them through AddContacts. ContactsChanged
 * is raised after each add or remove. Items that reach Items through a CollectionChanged
 * notification get their PropertyChanged hooked, so any IsSelected change recounts SelectedCount
 * and raises SelectedCountChanged. ResetSelectionState suppresses that recount while it clears
 * every item.
 */
#region

using FTM.Shared;
using FTM.Shared.CustomEventArgs;
using FTM.Shared.ViewModels;
using GoogleContacts;
using GoogleContacts.People;
using GoogleContacts.People.Model;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using MyFamily.Shared.Contacts;
using OutlookContacts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using WindowsContacts;

#endregion

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class ImportedContactCollection : ViewModelBase
    {
        #region Fields

        private readonly WorkItem _workItem;
        /// <summary>
        /// Raw contacts of every loaded source. GetSourceCollection hands this same list out, and
        /// removal finds each source's contacts by their runtime type.
        /// </summary>
        private readonly List<IContact> _sourceContacts;
        /// <summary>
        /// Set only while ResetSelectionState clears items, so that a bulk clear does not recount
        /// and raise SelectedCountChanged once per item.
        /// </summary>
        private bool _lockSelectionHandler;

        #endregion Fields

        #region Events

        /// <summary>
        /// Carries the number of selected items after the count is recomputed.
        /// </summary>
        public event EventHandler<int> SelectedCountChanged;

        public event EventHandler ContactsChanged;

        #endregion Events

        #region Constructor

        public ImportedContactCollection(WorkItem workItem)
        {
            _workItem = workItem;
            _sourceContacts = new List<IContact>();
            Items = new ObservableCollection<ContactViewModel>();
            Items.CollectionChanged += Items_CollectionChanged;
            // Groups the default collection view of Items by each entry's GroupingLetter, so
            // bindings that use that view show contacts in letter groups.
            CollectionViewSource.GetDefaultView(Items).GroupDescriptions.Add(new PropertyGroupDescription("GroupingLetter"));
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// True while Google contacts are loaded, and this flag decides whether the Google command
        /// removes or loads. It is set only after a successful login and fetch.
        /// </summary>
        public bool HasGoogleContacts
        {
            get
            {
                return Get<bool>();
            }
            private set
            {
                Set(value);
            }
        }

        public bool HasOutlookContacts
        {
            get
            {
                return Get<bool>();
            }
            private set
            {
                Set(value);
            }
        }

        public bool HasWindowsContacts
        {
            get
            {
                return Get<bool>();
            }
            private set
            {
                Set(value);
            }
        }

        public ObservableCollection<ContactViewModel> Items { get; }

        /// <summary>
        /// Changed only by Item_PropertyChanged and ResetSelectionState; the reset does not raise
        /// SelectedCountChanged.
        /// </summary>
        public int SelectedCount { get; private set; }

        #endregion Properties

        #region IncludeGoogleContactsCommand

        public ICommand IncludeGoogleContactsCommand => Get<ICommand>() ?? CreateCommand(IncludeGoogleContactsExecute);

        /// <summary>
        /// Removing takes a snapshot with ToArray first, because removing from Items while
        /// enumerating it would throw. Loading always logs out any current session and then runs a
        /// fresh interactive login.
        /// </summary>
        private async void IncludeGoogleContactsExecute()
        {
            if (HasGoogleContacts)
            {
                foreach (var c in Items.Where(c => c.Source == ContactSources.Google).ToArray())
                {
                    Items.Remove(c);
                }
                _sourceContacts.RemoveAll(c => c is GoogleContact);
                HasGoogleContacts = false;
                ContactsChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                var googleSrv = _workItem.Services.Get<IGoogleServices>();
                // Cancellation and any other failure during login or fetch are swallowed, which
                // leaves HasGoogleContacts false and nothing added.
                try
                {
                    if (googleSrv.IsLoggedIn)
                    {
                        try
                        {
                            // Logout failures are ignored so that the new login still proceeds.
                            await googleSrv.Logout(CancellationToken.None);
                        }
                        catch
                        {
                        }
                    }

                    // Cancelled from inside the login callback when the user closes the OAuth
                    // dialog without success. This cancels the token passed to LoginUserAsync.
                    var cts = new CancellationTokenSource();
                    await googleSrv.LoginUserAsync((getUri, redirect_uri) =>
                    {
                        var dialog = new OAuthDialog.OAuthDialog();
                        // The dialog is owned by the active window, or by the main form's window
                        // when no window is active.
                        var wnd = Win32API.GetActiveWindow();
                        if (wnd == IntPtr.Zero)
                        {
                            wnd = FTMApplicationContext.Instance.MainForm.Handle;
                        }
                        new WindowInteropHelper(dialog).Owner = wnd;
                        var vm = new OAuthDialog.OAuthViewModel(getUri, new[] { 4501 }, false);
                        dialog.DataContext = vm;
                        dialog.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                // Any result other than true, meaning false or null, cancels the
                                // login. In every case the callback returns vm.Result.
                                if (dialog.ShowDialog() != true)
                                {
                                    cts.Cancel();
                                }
                            }
                            catch
                            {
                            }
                        });
                        return vm.Result;
                    }, cts.Token);
                    // Checked again because the login call can return without a signed-in user.
                    // With no contacts service the flag stays false.
                    if (googleSrv.IsLoggedIn)
                    {
                        var cntrsSrv = googleSrv.Contacts;
                        if (cntrsSrv != null)
                        {
                            var contacts = await cntrsSrv.GetContactsAsync(CancellationToken.None);
                            AddContacts(contacts, ContactSources.Google);
                            HasGoogleContacts = true;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion IncludeGoogleContactsCommand

        #region IncludeOutlookContactsCommand

        public ICommand IncludeOutlookContactsCommand => Get<ICommand>() ?? CreateCommand(IncludeOutlookContactsExecute);

        private async void IncludeOutlookContactsExecute()
        {
            if (HasOutlookContacts)
            {
                foreach (var c in Items.Where(c => c.Source == ContactSources.Outlook).ToArray())
                {
                    Items.Remove(c);
                }
                _sourceContacts.RemoveAll(c => c is OutlookContact);

                HasOutlookContacts = false;
                ContactsChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // The flag is set even when the service returns no contacts and AddContacts adds
                // nothing, so the next toggle only clears the flag. Unlike the Google path, a
                // failure here is not caught.
                AddContacts(await _workItem.Services.Get<IOutlookContactsService>().GetContactsAsync(CancellationToken.None), ContactSources.Outlook);
                HasOutlookContacts = true;
            }
        }

        #endregion IncludeOutlookContactsCommand

        #region IncludeWindowsContactsCommand

        public ICommand IncludeWindowsContactsCommand => Get<ICommand>() ?? CreateCommand(IncludeWindowsContactsExecute);

        private async void IncludeWindowsContactsExecute()
        {
            if (HasWindowsContacts)
            {
                foreach (var c in Items.Where(c => c.Source == ContactSources.Windows).ToArray())
                {
                    Items.Remove(c);
                }
                _sourceContacts.RemoveAll(c => c is WindowsContact);

                HasWindowsContacts = false;
                ContactsChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Windows contacts come from a new ContactManager on each load.
                AddContacts(await new ContactManager().GetContactsAsync(), ContactSources.Windows);
                HasWindowsContacts = true;
            }
        }

        #endregion IncludeWindowsContactsCommand

        #region Methods

        /// <summary>
        /// Clears every item's selection with the handler locked, then sets the count straight to 0
        /// without raising SelectedCountChanged.
        /// </summary>
        public void ResetSelectionState()
        {
            _lockSelectionHandler = true;
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }
            _lockSelectionHandler = false;
            SelectedCount = 0;
        }

        /// <summary>
        /// Runs the Windows toggle. If Windows contacts are already loaded, calling this removes
        /// them instead.
        /// </summary>
        public void LoadDefaultContacts()
        {
            IncludeWindowsContactsExecute();
        }

        /// <summary>
        /// Returns the live internal list, not a copy.
        /// </summary>
        public IList<IContact> GetSourceCollection()
        {
            return _sourceContacts;
        }

        /// <summary>
        /// Null or empty input returns at once without raising ContactsChanged. Entries are ordered
        /// by display name and expanded per address. For example, a contact with two addresses
        /// yields two entries, and a contact with none yields no entry but still goes into
        /// _sourceContacts.
        /// </summary>
        private void AddContacts(IEnumerable<IContact> contacts, ContactSources source)
        {
            if (contacts == null || !contacts.Any())
                return;
            _sourceContacts.AddRange(contacts);
            Items.AddRange(
                from contact in contacts.OrderBy(contact => contact.Name.DisplayName)
                from email in contact.EmailAddresses
                select new ContactViewModel(contact.Name, email, source)
            );
            ContactsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are removed before they are added, so an item that is added again is never
        /// subscribed twice.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems?.Count > 0)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            if (e.OldItems?.Count > 0)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_lockSelectionHandler)
                return;
            if (e.PropertyName == "IsSelected")
            {
                // Recounts across all of Items on every IsSelected change rather than adjusting
                // the count by one.
                SelectedCount = Items.Where(i => i.IsSelected).Count();
                SelectedCountChanged?.Invoke(this, SelectedCount);
            }
        }

        #endregion Methods
    }
}
