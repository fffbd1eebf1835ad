/*
 * Keeps at most one sticky-note popup per person, keyed by person ID, and closes those popups in
 * response to application events. Show either moves and reactivates the existing popup for a
 * person or builds a new popup with a view model loaded from the container. A new popup is
 * registered and shown only if it has notes. Popup_Closed removes the entry and unhooks the
 * handlers, so each way a popup closes goes through it: CloseAll, a deleted person, the setting
 * being turned off, or the last note being removed. The event-broker subscriptions run on the UI
 * thread.
 */
using FTM.Shared;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using FTM.UI.WindowCustomizer;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FTM.UI.Common.StickyNotes
{

    public class StickyNoteWindowsService : IStickyNoteWindowsService
    {

        #region Members

        private WorkItem _workItem;
        /// <summary>
        /// Maps a person ID to that person's open popup. Entries are added in Show only when a
        /// popup is shown, and removed in Popup_Closed.
        /// </summary>
        private Dictionary<int, StickyNotesPopup> _openedWindows = new Dictionary<int, StickyNotesPopup>();

        #endregion

        #region CTOR

        public StickyNoteWindowsService(WorkItem workItem)
        {
            _workItem = workItem;
            // Listens only for changes to ShowStickyNotes on the shared settings object, so
            // turning that setting off closes every open popup.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(Settings.Default, OnSettingsChanged, nameof(Settings.ShowStickyNotes)); 
        }

        #endregion

        [EventSubscription("FtmDatabaseClosing", ThreadOption.UserInterface)]
        public void OnDatabaseClosing(object sender, System.EventArgs e)
        {
            CloseAll();
        }
        [EventSubscription("PersonDeleted", ThreadOption.UserInterface)]
        public void OnPersonDeleted(object sender, EventArgs<PersonData> e)
        {
            // Action is needed only for a person with an open popup. Closing it raises Closed, and
            // Popup_Closed then drops the dictionary entry.
            if (_openedWindows.ContainsKey((int)e.Data.ID))
            {
                _openedWindows[(int)e.Data.ID].Close();
            }
        }

        #region Event Subscriptions

        /// <summary>
        /// Call the handler with the argument on the UI thread
        /// </summary>
        [EventSubscription("PersonNameChanged", ThreadOption.UserInterface)]
        public void HandlePersonNameChanged(object sender, EventArgs<IPerson> e)
        {
            if (_openedWindows.ContainsKey((int)((IIdentifiable<PersonID>)e.Data).ID))
            {
                _openedWindows[(int)((IIdentifiable<PersonID>)e.Data).ID]?.OnPersonNameChanged();
            }
        }

        #endregion

        private void OnSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Settings.Default.ShowStickyNotes)
            {
                CloseAll();
            }
        }

        #region IStickyNoteWindowsService Implementation

        public void CloseAll()
        {
            // ToArray copies the values first because each Close leads to Popup_Closed removing an
            // entry, which would otherwise change the dictionary during enumeration.
            foreach (var item in _openedWindows.Values.ToArray())
            {
                item.Close();
            }
        }

        public void Show(IStickyNoteContainer stickyNoteContainer, Point position)
        {

            // A second call for the same person reuses the popup: it moves to the new point,
            // resets to default size and comes to the front.
            if (_openedWindows.ContainsKey(stickyNoteContainer.PersonId))
            {
                StickyNotesPopup window = _openedWindows[stickyNoteContainer.PersonId];
                window.Left = position.X;
                window.Top = position.Y;
                window.RestoreSizeToDefault();
                window.Activate();
                return;
            }


            StickyNotesPopup popup = new StickyNotesPopup();
            popup.Closed += Popup_Closed;
            popup.Left = position.X;
            popup.Top = position.Y;
            StickyNoteGroupViewModel viewModel = new StickyNoteGroupViewModel(_workItem);
            viewModel.SubscriptionExpiredLearMoreExecuted += ViewModel_SubscriptionExpiredExecuted;
            viewModel.Load(stickyNoteContainer);
            popup.DataContext = viewModel;

            // With zero notes the popup is neither shown nor added to the dictionary.
            if (viewModel.StickyNotes.Count > 0)
            {


                System.Collections.Specialized.NotifyCollectionChangedEventHandler popupClose = null;
                // The handler is declared before it is assigned so it can unsubscribe itself. When
                // the note count drops to zero, BeginInvoke defers Close until after the current
                // collection change has been handled.
                popupClose = (sender, e) =>
                {
                    if (viewModel.StickyNotes.Count == 0)
                    {
                        viewModel.StickyNotes.CollectionChanged -= popupClose;
                        if (popup.IsVisible)
                        {
                            popup.Dispatcher.BeginInvoke(new System.Action(popup.Close));
                        }
                    }
                };

                viewModel.StickyNotes.CollectionChanged += popupClose;
                _openedWindows[stickyNoteContainer.PersonId] = popup;
                popup.Show();
            }


        }

        private void ViewModel_SubscriptionExpiredExecuted(object sender, System.EventArgs e)
        {
            try
            {
                // Opens the account manager on its subscription view, owned by the main form. Any
                // exception from the dialog is swallowed here.
                TreeVaultAccountManager accountManager = new TreeVaultAccountManager(_workItem,
                    TreeVaultManagerView.Subscription, null);
                WindowHelper.SetOwner(accountManager, FTMApplicationContext.Instance.MainForm);
                accountManager.ShowDialog();
            }
            catch 
            {
            }
        }

        #endregion

        #region private methods

        private void Popup_Closed(object sender, System.EventArgs e)
        {
            StickyNotesPopup popup = sender as StickyNotesPopup;
            StickyNoteGroupViewModel viewModel = popup.DataContext as StickyNoteGroupViewModel;
            viewModel.SubscriptionExpiredLearMoreExecuted -= ViewModel_SubscriptionExpiredExecuted;
            // The entry is removed by the view model's RelatedPersonId.
            _openedWindows.Remove(viewModel.RelatedPersonId);
            popup.Closed -= Popup_Closed;
        }
        #endregion

    }

}
