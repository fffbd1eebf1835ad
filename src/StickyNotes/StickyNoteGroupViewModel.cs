/*
 * Shows the sticky notes of one person-like container, newest first, and keeps them in step with
 * the container's manager events. Load must run before the handlers, RelatedPersonId or
 * OnPersonNameChanged are used, because they read the stored container. Manager events for other
 * person ids are ignored, and updates arriving off the UI thread are replayed on the dispatcher
 * captured at construction. Release detaches from the manager and clears the list.
 */
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using Sync.SMK;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FTM.UI.Common.StickyNotes
{
    public class StickyNoteGroupViewModel : ViewModelBase
    {
        private IStickyNoteContainer _stickyNoteContainer;
        private IUserProfileService _userProfileService;
        private Dispatcher _dispatcher;
        private WorkItem _workItem;

        public event EventHandler SubscriptionExpiredLearMoreExecuted;
        public event EventHandler ItemsChanged;

        /// <summary>
        /// The dispatcher of the constructing thread is kept and later used to marshal note
        /// updates, so construct this on the UI thread.
        /// </summary>
        public StickyNoteGroupViewModel(WorkItem workItem)
        {
            this.StickyNotes = new ObservableCollection<StickyNoteViewModel>();
            _userProfileService = workItem.Services.Get<ICloudSyncService>()?.GetUserProfileService();
            _workItem = workItem;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public string AttachedToPersonName
        {
            get { return Get<string>("AttachedToPersonName"); }
            private set { Set(value, "AttachedToPersonName"); }
        }

        public ObservableCollection<StickyNoteViewModel> StickyNotes
        {
            get { return Get<ObservableCollection<StickyNoteViewModel>>("StickyNotes"); }
            private set { Set(value, "StickyNotes"); }
        }
        public int RelatedPersonId
        {
            get
            {
                return _stickyNoteContainer.PersonId;
            }
        }

        public bool HasAnyVisibleStickyNotes
        {
            get
            {
                return this.StickyNotes.Count > 0;
            }
        }

        /// <summary>
        /// Handlers on the previously loaded container are removed before the new ones are added,
        /// so reloading never leaves duplicate subscriptions. The list is rebuilt from scratch in
        /// descending date order.
        /// </summary>
        public void Load(IStickyNoteContainer stickyNoteContainer)
        {
            if (stickyNoteContainer == null)
            {
                throw new ArgumentNullException(nameof(stickyNoteContainer));
            }
            
            Unsubscribe();
            stickyNoteContainer.StickyNoteManager.StickyNotesUpdated += OnStickyNotesUpdated;
            stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged += OnPersonStickyNoteCountChanged;

            AttachedToPersonName = stickyNoteContainer.Name.ToString();
            var stickyNotes = stickyNoteContainer.GetStickyNotes();
            if (this.StickyNotes.Count > 0)
            {
                this.StickyNotes.Clear();
            }
            //Order local profile sticky notes in a stack, i.e. last one added appears on top
            foreach (IStickyNote item in stickyNotes.OrderByDescending(i => i.Date))
            {
                var newItem = new StickyNoteViewModel(_workItem, item, stickyNoteContainer);
                this.StickyNotes.Add(newItem);
            }
            RaisePropertyChanged("HasAnyVisibleStickyNotes");
            _stickyNoteContainer = stickyNoteContainer;
        }

        /// <summary>
        /// Only while the subscription is expired is the gap between the manager's count and the
        /// local count stored; for example 7 reported and 4 local give 3 unreceived notes.
        /// </summary>
        private void OnPersonStickyNoteCountChanged(object sender, PersonStickyNoteCountChangedEventArgs e)
        {
            if (e.PersonID == _stickyNoteContainer.PersonId)
            {
                if (IsSubscriptionExprired)
                {
                    UnreceivedStickyNotes = e.Count - _stickyNoteContainer.GetStickyNoteCount();
                }
                RaisePropertyChanged("IsSubscriptionExprired");
            }
        }

        /// <summary>
        /// The person check runs before the thread check, so only relevant events are re-queued on
        /// the dispatcher.
        /// </summary>
        private void OnStickyNotesUpdated(object sender, StickyNotesUpdatedEventArgs e)
        {
            if (e.PersonID != _stickyNoteContainer.PersonId)
            {
                return;
            }

            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.InvokeAsync(() => OnStickyNotesUpdated(sender, e));
                return;
            }

            // Deletions are applied first, then updates, then additions. Ids with no matching note
            // are skipped.
            if (e.DeletedIds?.Count > 0)
            {
                foreach (int id in e.DeletedIds)
                {
                    StickyNoteViewModel stickyNote = this.StickyNotes.FirstOrDefault(n => n.Id == id);
                    if (stickyNote != null)
                    {
                        this.StickyNotes.Remove(stickyNote);
                    }
                }
            }

            if (e.Updated?.Count > 0)
            {
                foreach (IStickyNote item in e.Updated)
                {
                    var stickyNote = this.StickyNotes.FirstOrDefault(n => n.Id == item.ID);
                    stickyNote?.Update(item);
                }
            }

            if (e.Added?.Count > 0)
            {
                // Each added note is inserted at index 0, so within one batch the last note in
                // Added ends up on top.
                foreach (IStickyNote item in e.Added)
                {
                    // It was added on top
                    this.StickyNotes.Insert(0, new StickyNoteViewModel(_workItem, item, _stickyNoteContainer));
                }
            }
            RaisePropertyChanged("IsSubscriptionExprired");

            int? changedCount = e.DeletedIds?.Count + e.Updated?.Count + e.Added?.Count;
            if (changedCount > 0)
            {
                ItemsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnPersonNameChanged()
        {
            AttachedToPersonName = _stickyNoteContainer.Name.ToString();
        }

        public bool IsSubscriptionExprired
        {
            get
            {
                return _userProfileService?.IsExpired == true;
            }
        }

        /// <summary>
        /// The command is created by CreateCommand the first time no stored command is found.
        /// Running it raises SubscriptionExpiredLearMoreExecuted for the host to handle.
        /// </summary>
        public ICommand SubscriptionExpiredLearMoreCommand
        {
            get
            {
                return Get<ICommand>("SubscriptionExpiredLearMoreCommand") ??
                    CreateCommand(() => SubscriptionExpiredLearMoreExecuted?.Invoke(this, EventArgs.Empty), "SubscriptionExpiredLearMoreCommand");
            }
        }

        public int UnreceivedStickyNotes
        {
            get { return Get<int>("UnreceivedStickyNotes"); }
            private set { Set(value, "UnreceivedStickyNotes"); }
        }

        private void Unsubscribe()
        {
            if (_stickyNoteContainer != null)
            {
                _stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged -= OnPersonStickyNoteCountChanged;
                _stickyNoteContainer.StickyNoteManager.StickyNotesUpdated -= OnStickyNotesUpdated;
            }
        }

        public void Release()
        {
            Unsubscribe();
            AttachedToPersonName = null;
            this.StickyNotes.Clear();
        }
    }
}
