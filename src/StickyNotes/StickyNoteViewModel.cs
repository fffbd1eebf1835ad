/*
 * Wraps one sticky note for display, copying its author, email, text, date and read state into
 * change-notifying properties and building a label for how the author is related to the note's
 * person. The constructor takes the data service from the work item, casts it to a kinship
 * manager, and calls Update, which can be called again later to refresh the properties. The
 * commands delete the note through its container, open a mail link to the author, or copy the
 * author's email; each is looked up by name and created when absent. Read asks the container's
 * manager to mark the note read.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;

namespace FTM.UI.Common.StickyNotes
{
    public class StickyNoteViewModel : ViewModelBase
    {
        private readonly WorkItem _workItem;
        private readonly IStickyNoteContainer _stickyNoteContainer;
        private readonly IStickyNote _stickyNote;
        private readonly MyFamily.Shared.Interfaces.IKinshipManager _kinshipManager;
        private long? _authorPersonId;
        private bool _readRequested;

        public StickyNoteViewModel(WorkItem workItem, IStickyNote stickyNote, IStickyNoteContainer container)
        {
            _workItem = workItem;
            _stickyNoteContainer = container;
            _stickyNote = stickyNote;
            // A service that does not also implement the kinship interface makes this cast throw;
            // a null service passes through, and Update then skips the kinship label.
            _kinshipManager = (MyFamily.Shared.Interfaces.IKinshipManager)workItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>();
            Update(stickyNote);
        }

        /// <summary>
        /// Falls back to the email when the author name is null or empty, so a note without an
        /// author name still shows who wrote it.
        /// </summary>
        public string AuthorOrEmail => string.IsNullOrEmpty(Author) ? AuthorEmail : Author;

        public string Author
        {
            get => Get<string>("Author");
            private set
            {
                Set(value, "Author");
                // AuthorOrEmail is computed, so both setters raise its change notice themselves.
                RaisePropertyChanged("AuthorOrEmail");
            }
        }

        public string AuthorEmail
        {
            get => Get<string>("AuthorEmail");
            private set
            {
                Set(value, "AuthorEmail");
                RaisePropertyChanged("AuthorOrEmail");
            }
        }

        public string Text
        {
            get => Get<string>("Text");
            private set => Set(value, "Text");
        }

        public DateTime Date
        {
            get => Get<DateTime>("Date");
            private set => Set(value, "Date");
        }

        public bool IsRead
        {
            get => Get<bool>("IsRead");
            private set => Set(value, "IsRead");
        }

        public string AuthorAffinity
        {
            get => Get<string>("AuthorAffinity");
            private set => Set(value, "AuthorAffinity");
        }

        [DependsOn("AuthorAffinity")]
        public bool HasAuthorAffinity => !string.IsNullOrEmpty(AuthorAffinity);

        public int Id => _stickyNote.ID;

        public ICommand Delete
        {
            // Delete acts on the note given to the constructor, not on any note passed to Update
            // later.
            get { return Get<ICommand>("Delete") ?? CreateCommand(() => _stickyNoteContainer.RemoveStickyNote(_stickyNote), "Delete"); }
        }

        public void Read()
        {
            // IsRead only turns true when Update sees a status other than New, so without
            // _readRequested each load of the note's view would send another read request before
            // that update arrives.
            if (!_readRequested && !IsRead)
            {
                _readRequested = true;
                _stickyNoteContainer.StickyNoteManager.ReadStickyNote(_stickyNote);
            }
        }

        public ICommand MailToAuthor
        {
            get 
            { 
                return Get<ICommand>("MailToAuthor") ?? CreateCommand(() =>
                {
                    // The address comes from the constructor's note, not from the AuthorEmail
                    // property; a null email yields a bare "mailto:" link.
                    string authorEmail = _stickyNote.AuthorEmail;
                    Process.Start("mailto:" + authorEmail);
                }, "MailToAuthor");
            }
        }

        public ICommand CopyAuthorEmailToClipboard
        {
            get
            {
                return Get<ICommand>("CopyAuthorEmailToClipboard") ?? CreateCommand(() =>
                {
                    // Clipboard.SetText throws on a null string, so this command needs the note to
                    // carry an email.
                    Clipboard.SetText(_stickyNote.AuthorEmail);
                }, "CopyAuthorEmailToClipboard");
            }
        }

        public void Update(IStickyNote stickyNote)
        {
            Author = stickyNote.Author;
            AuthorEmail = stickyNote.AuthorEmail;
            Text = stickyNote.Text;
            Date = stickyNote.Date;
            // Every status other than New counts as read.
            IsRead = stickyNote.Status != StickyNoteStatus.New;
            _authorPersonId = stickyNote.AuthorPersonID;

            // Without an author person ID, and likewise when no kinship is found, AuthorAffinity
            // keeps whatever value it had before this call.
            if (_authorPersonId.HasValue)
            {
                var dataService = _kinshipManager as MyFamily.Shared.Interfaces.IDataService;
                if (dataService != null)
                {
                    // Kinship runs from the note's person to the author; both IDs go through int
                    // before the cast to PersonID.
                    var k = _kinshipManager.CalculateKinship((MyFamily.Shared.Interfaces.PersonID)(int)stickyNote.PersonID,
                        (MyFamily.Shared.Interfaces.PersonID)(int)_authorPersonId.Value);
                    if (k != null)
                    {
                        // For role "I" the label is the himself, herself or itself string chosen
                        // by the person's sex; a person that is not found gives a null sex and
                        // falls to the default.
                        if (k.Role == "I")
                        {
                            switch (dataService.People.Get((MyFamily.Shared.Interfaces.PersonID)(int)stickyNote.PersonID)?.Sex)
                            {
                                case MyFamily.Shared.Interfaces.Sex.Male:
                                    AuthorAffinity = GlobalStrings.StickyNotes_HimselfRelationship;
                                    break;
                                case MyFamily.Shared.Interfaces.Sex.Female:
                                    AuthorAffinity = GlobalStrings.StickyNotes_HerselfRelationship;
                                    break;
                                default:
                                    AuthorAffinity = GlobalStrings.StickyNotes_ItselfRelationship;
                                    break;
                            }
                        }
                        else
                        {
                            // Otherwise the kinship text and the person's name, formatted with
                            // "FmL", fill the common format; a missing person leaves a null
                            // argument, which string.Format renders as empty.
                            var person = dataService.People.Get((MyFamily.Shared.Interfaces.PersonID)(int)stickyNote.PersonID);
                            AuthorAffinity = string.Format(GlobalStrings.StickyNotes_CommonRelationshipFormat, k.ToString(),
                                person?.ToString("FmL"));
                        }
                    }
                }
            }
        }
    }
}
