/*
 * Backs the sticky-note indicator for the currently selected person. SetSelectedPerson moves event
 * subscriptions from the old container's note manager to the new one and seeds the note count and
 * unread flag. Manager events then keep both values current for that person. Every change ends in
 * UpdateVisible, which combines the ShowStickyNotes setting with the count and pushes the result
 * to the optional WinForms host. The show command forwards a screen point and the current
 * container to an externally assigned window service.
 */
using System.ComponentModel;
using System.Windows;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup
{
    public class StickyNotesWidgetViewModel : ViewModelBase, IStickyNotesWidgetViewModel
    {
        /// <summary>
        /// Optional WinForms host whose Visible flag is kept in step with IsVisible; it is null
        /// when the widget is not hosted this way.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost _hostOwner;
        private IStickyNoteContainer _stickyNoteContainer;
        private int _stickyNotesCount;

        public bool IsVisible
        {
            get { return Get<bool>(); } 
            set 
            {
                // When called off the UI thread, host visibility changes are posted with
                // BeginInvoke. Any exception is swallowed, so the stored value below is still set
                // and change notification still fires.
                try
                {
                    if (_hostOwner != null)
                    {
                        if (_hostOwner.FindForm() != null && _hostOwner.FindForm().InvokeRequired)
                        {
                            _hostOwner.FindForm().BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { _hostOwner.Visible = value; }));
                        }
                        if (_hostOwner.InvokeRequired)
                        {
                            _hostOwner.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { _hostOwner.Visible = value; }));
                        }
                        else
                        {
                            _hostOwner.Visible = value;                            
                        }
                    }
                }
                catch
                {
                }
                Set(value); 
            }
        }

        public int StickyNotesCount
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public bool HasUnreadStickyNotes
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public IStickyNoteWindowsService StickyNoteWindowsService { get; set; }

        private RelayCommand<Point> _showStickyNoteContent;
        public RelayCommand<Point> ShowStickyNoteContent
        {
            get
            {
                return _showStickyNoteContent ??
                    (_showStickyNoteContent = new RelayCommand<Point>(ShowStickyNote));
            }
        }

        public StickyNotesWidgetViewModel(System.Windows.Forms.Integration.ElementHost hostOwner = null)
        {
            _hostOwner = hostOwner;
            // This subscription lets the widget re-evaluate its visibility whenever the
            // ShowStickyNotes setting is toggled.
            FTM.Shared.Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        public void SetSelectedPerson(IStickyNoteContainer stickyNoteContainer)
        {
            // Detaches from the previous container's manager first, so its events stop updating
            // this view model after the selection changes.
            if (_stickyNoteContainer != null)
            {
                _stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged -= StickyNoteManager_PersonStickyNoteCountChanged;
                _stickyNoteContainer.StickyNoteManager.StickyNotesUpdated -= StickyNoteManager_StickyNotesUpdated;
            }
            _stickyNoteContainer = stickyNoteContainer;
            if (_stickyNoteContainer != null)
            {
                _stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged += StickyNoteManager_PersonStickyNoteCountChanged;
                _stickyNoteContainer.StickyNoteManager.StickyNotesUpdated += StickyNoteManager_StickyNotesUpdated;
                // Seeds the count and unread flag from the container so the widget is correct
                // before any manager event arrives.
                StickyNotesCount = _stickyNoteContainer.GetStickyNoteCount();
                HasUnreadStickyNotes = _stickyNoteContainer.GetUnreadStickyNoteCount() > 0;
            }
            else
            {
                // With no person selected, the widget resets to zero notes, which makes
                // UpdateVisible hide it.
                StickyNotesCount = 0;
                HasUnreadStickyNotes = false;
            }
            UpdateVisible();
        }

        private void StickyNoteManager_StickyNotesUpdated(object sender, StickyNotesUpdatedEventArgs e)
        {
            // Events carry a person id; those for anyone other than the selected person are
            // ignored.
            if (e.PersonID != (PersonID)_stickyNoteContainer.PersonId)
                return;

            var manager = sender as FtmStickyNoteManager;

            // The null-conditional test is false when Updated is null or empty, so the unread flag
            // is only recomputed when notes were actually updated.
            if (e.Updated?.Count > 0)
            {
                HasUnreadStickyNotes = manager.GetUnreadStickyNoteCount((int)e.PersonID) > 0;
            }
            UpdateVisible();
        }

        private void StickyNoteManager_PersonStickyNoteCountChanged(object sender, PersonStickyNoteCountChangedEventArgs e)
        {
            if (e.PersonID != (PersonID)_stickyNoteContainer.PersonId)
                return;

            var manager = sender as FtmStickyNoteManager;
            StickyNotesCount = e.Count;
            // When the count drops to zero, the unread flag keeps its last value, but
            // UpdateVisible hides the widget anyway.
            if (e.Count > 0)
            {
                HasUnreadStickyNotes = manager.GetUnreadStickyNoteCount((int)e.PersonID) > 0;
            }
            UpdateVisible();
        }

        private void UpdateVisible()
        {
            // For example, the setting on with 3 notes shows the widget; the setting off or 0
            // notes hides it.
            IsVisible = Shared.Settings.Default.ShowStickyNotes && StickyNotesCount > 0;
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other settings changes are ignored because only this one affects visibility.
            if (e.PropertyName.Equals("ShowStickyNotes"))
            {
                UpdateVisible();
            }
        }

        private void ShowStickyNote(Point point)
        {
            // This does nothing until StickyNoteWindowsService has been assigned from outside.
            StickyNoteWindowsService?.Show(_stickyNoteContainer, point);
        }
    }
}
