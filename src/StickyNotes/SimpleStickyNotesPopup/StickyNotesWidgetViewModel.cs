using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using IElementHost = System.Windows.Forms.Integration.ElementHost;

namespace FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup
{
    public class StickyNotesWidgetViewModel : ViewModelBase, IStickyNotesWidgetViewModel, IDisposable
    {
        private IElementHost _hostOwner;
        private MyFamily.Shared.IStickyNoteContainer _stickyNoteContainer;

        public int CurrentContainerID
        {
            // 0 when no person is selected.
            get { return this._stickyNoteContainer?.PersonId ?? 0; }
        }

        public bool IsVisible
        {
            get { return this.Get<bool>("IsVisible"); }
            set
            {
                try
                {
                    if (this._hostOwner != null)
                    {
                        // Visibility is set on the host's UI thread when the caller is on another
                        // thread. The change is posted, so it may apply after this setter returns.
                        if (this._hostOwner.FindForm() != null && this._hostOwner.FindForm().InvokeRequired)
                            this._hostOwner.FindForm().BeginInvoke(new MethodInvoker(() => { this._hostOwner.Visible = value; }));

                        if (this._hostOwner.InvokeRequired)
                            this._hostOwner.BeginInvoke(new MethodInvoker(() => { this._hostOwner.Visible = value; }));
                        else
                            this._hostOwner.Visible = value;
                    }
                }
                catch
                {
                }

                this.Set(value, "IsVisible");
            }
        }

        public int StickyNotesCount
        {
            get { return this.Get<int>("StickyNotesCount"); }
            set { this.Set<int>(value, "StickyNotesCount"); }
        }

        public bool HasUnreadStickyNotes
        {
            get { return this.Get<bool>("HasUnreadStickyNotes"); }
            set { this.Set(value, "HasUnreadStickyNotes"); }
        }

        public IStickyNoteWindowsService StickyNoteWindowsService { get; set; }

        public StickyNotesWidgetViewModel(IElementHost hostOwner = null)
        {
            _hostOwner = hostOwner;

            // Settings.Default outlives this object and holds it through this handler until
            // Dispose.
            Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        public void SetSelectedPerson(MyFamily.Shared.IStickyNoteContainer stickyNoteContainer)
        {
            // Detaches from the previous person's manager so its events stop changing this widget.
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

                // Both values come from the unread count, so the badge and the flag agree right
                // after a switch.
                StickyNotesCount = _stickyNoteContainer.GetUnreadStickyNoteCount();
                HasUnreadStickyNotes = _stickyNoteContainer.GetUnreadStickyNoteCount() > 0;
            }
            else
            {
                StickyNotesCount = 0;
                HasUnreadStickyNotes = false;
            }

            UpdateVisible();
        }

        private void StickyNoteManager_StickyNotesUpdated(object sender, MyFamily.Shared.StickyNotesUpdatedEventArgs e)
        {
            // The manager reports every person, so only the selected one is handled.
            if (e.PersonID != (MyFamily.Shared.Interfaces.PersonID)_stickyNoteContainer.PersonId) return;

            // The sender must be an FtmStickyNoteManager, or the count call below fails.
            var stickyNoteManager = sender as FTM.Data.FtmStickyNoteManager;
            if (e.Updated?.Count > 0)
                HasUnreadStickyNotes = stickyNoteManager.GetNotCompletedStickyNoteCountByPersonId((int)e.PersonID) > 0;

            UpdateVisible();
        }

        private void StickyNoteManager_PersonStickyNoteCountChanged(object sender, MyFamily.Shared.PersonStickyNoteCountChangedEventArgs e)
        {
            // Events about other people are ignored.
            if (e.PersonID != (MyFamily.Shared.Interfaces.PersonID)_stickyNoteContainer.PersonId) return;

            var stickyNoteManager = sender as FTM.Data.FtmStickyNoteManager;
            StickyNotesCount = e.Count;
            if (e.Count > 0)
                HasUnreadStickyNotes = stickyNoteManager.GetNotCompletedStickyNoteCountByPersonId((int)e.PersonID) > 0;

            UpdateVisible();
        }

        private void UpdateVisible()
        {
            // Shown only when the user setting is on and there are unread notes.
            IsVisible = Settings.Default.ShowStickyNotes && HasUnreadStickyNotes;
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ShowStickyNotes"))
                UpdateVisible();
        }

        private FTM.Shared.RelayCommand<System.Windows.Point> _showStickyNoteContent;
        public FTM.Shared.RelayCommand<System.Windows.Point> ShowStickyNoteContent
        {
            get
            {
                // Created once. The point is passed on to the window service as the place to show
                // the notes.
                return _showStickyNoteContent ?? (_showStickyNoteContent = new FTM.Shared.RelayCommand<System.Windows.Point>(ShowStickyNote));
            }
        }

        private void ShowStickyNote(Point point)
        {
            this.StickyNoteWindowsService?.Show(this._stickyNoteContainer, point);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the settings subscription is removed here.
                    Settings.Default.PropertyChanged -= Default_PropertyChanged;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
