/*
 * Wraps one sticky note for display. Update copies the note's fields into notifying properties
 * and, when the note records an author person, builds a relationship caption through the kinship
 * service. Commands delete the note through its container, open a mailto link or copy the author's
 * address. Read asks the container's manager to mark the note read, at most once per instance. The
 * kinship manager comes from the work item's data service, which also supplies person lookups.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.Wpf;

namespace FTM.UI.Common.StickyNotes
{
    public class StickyNoteViewModel : ViewModelBase
    {
        private WorkItem _workItem;
        private readonly IStickyNoteContainer _stickyNoteContainer;
        private readonly IStickyNote _stickyNote;
        private readonly IKinshipManager _kinshipManager;
        private long? _authorPersonId;
        /// <summary>
        /// Set on the first Read call so that later calls, made before IsRead is refreshed, do not
        /// send the request again.
        /// </summary>
        private bool _readRequested;

        public StickyNoteViewModel(WorkItem workItem, IStickyNote stickyNote, IStickyNoteContainer container)
        {
            _workItem = workItem;
            _stickyNoteContainer = container;
            _stickyNote = stickyNote;
            // The data service is cast to the kinship interface; Update casts it back to
            // IDataService to look up people.
            _kinshipManager = (IKinshipManager)workItem.Services.Get<IDataService>();
            Update(stickyNote);
        }

        public string AuthorOrEmail
        {
            // Falls back to the email address when no author name is set.
            get { return string.IsNullOrEmpty(Author) ? AuthorEmail : Author; }
        }

        public string Author
        {
            get { return Get<string>(); }
            private set 
            {
                Set(value);
                // Raised by hand because AuthorOrEmail is computed from Author and AuthorEmail and
                // has no setter of its own.
                RaisePropertyChanged("AuthorOrEmail");
            }
        }

        public string AuthorEmail
        {
            get { return Get<string>(); }
            private set 
            {
                Set(value);
                RaisePropertyChanged("AuthorOrEmail");
            }
        }

        public string Text
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public DateTime Date
        {
            get { return Get<DateTime>(); }
            private set { Set(value); }
        }

        public bool IsRead
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public string AuthorAffinity
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }
        
        /// <summary>
        /// Declares that this computed flag is derived from AuthorAffinity.
        /// </summary>
        [System.Windows.Markup.DependsOn("AuthorAffinity")]
        public bool HasAuthorAffinity { get { return !string.IsNullOrEmpty(AuthorAffinity); } }
    
        public int Id { get { return _stickyNote.ID; } }

        public ICommand Delete
        {
            // When Get returns null, CreateCommand builds a command that removes this note through
            // its container.
            get { return Get<ICommand>() ?? CreateCommand(() => _stickyNoteContainer.RemoveStickyNote(_stickyNote)); }
        }

        public void Read()
        {
            // IsRead is only set inside Update, so this flag blocks duplicate ReadStickyNote calls
            // until then.
            if (!_readRequested && !IsRead)
            {
                _readRequested = true;
                _stickyNoteContainer.StickyNoteManager.ReadStickyNote(_stickyNote);
            }
        }

        public ICommand MailToAuthor
        {
            get { return Get<ICommand>() ?? CreateCommand(() =>
            { 
                var recipientEmail = _stickyNote.AuthorEmail;
                // Starting a mailto URI hands it to the system's default mail handler, with the
                // author's address as recipient.
                Process.Start("mailto:" + recipientEmail);
            }); }
        }

        public ICommand CopyAuthorEmailToClipboard
        {
            get { return Get<ICommand>() ?? CreateCommand(() => { Clipboard.SetText(_stickyNote.AuthorEmail); }); }
        }

        public void Update(IStickyNote stickyNote)
        {
            // Update can run again for the same note to refresh its values; each assignment raises
            // change notification through Set.
            Author = stickyNote.Author;
            AuthorEmail = stickyNote.AuthorEmail;
            Text = stickyNote.Text;
            Date = stickyNote.Date;
            IsRead = stickyNote.IsRead;
            _authorPersonId = stickyNote.AuthorPersonID;

            // The affinity is computed only when the note names an author person and the kinship
            // manager is also a data service. Otherwise, or when no kinship is found,
            // AuthorAffinity keeps its previous value.
            if (_authorPersonId != null)
            {
                var dataService = _kinshipManager as IDataService;
                if (dataService != null)
                {
                    IKinship kin = _kinshipManager.CalculateKinship((PersonID)(int)stickyNote.PersonID, (PersonID)(int)_authorPersonId.Value);
                    if (kin != null)
                    {
                        // A role of "I" selects a reflexive caption by the person's sex; an
                        // unknown sex or a person who is not found gives the neutral string.
                        if (kin.Role == "I")
                        {
                            Sex? sex = dataService.People.Get((PersonID)(int)stickyNote.PersonID)?.Sex;
                            switch (sex)
                            {
                                case Sex.Male:
                                    AuthorAffinity = GlobalStrings.StickyNotes_HimselfRelationship;
                                    break;
                                case Sex.Female:
                                    AuthorAffinity = GlobalStrings.StickyNotes_HerselfRelationship;
                                    break;
                                default:
                                    AuthorAffinity = GlobalStrings.StickyNotes_ItselfRelationship;
                                    break;
                            }
                        }
                        else
                        {
                            var person = dataService.People.Get((PersonID)(int)stickyNote.PersonID);
                            // Otherwise the caption combines the kinship text with the person's
                            // name in FmL format; a missing person leaves an empty value in the
                            // format.
                            AuthorAffinity = string.Format(GlobalStrings.StickyNotes_CommonRelationshipFormat, kin.ToString(), person?.ToString("FmL"));
                        }
                    }
                }
            }
        }
    }
}
