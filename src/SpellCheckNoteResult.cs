/*
 * Wraps one note as a spell-check hit and records what the note belongs to. The constructor
 * inspects the note's owner to choose wording for the kind of note and to build an owner
 * description. For most owner kinds it also builds a NoteItem, from which DoReplace creates the
 * edit-note command. WhatFound returns the whole note text and ends matching. WhereFound combines
 * the two cached strings into a tag-free location line.
 */
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Notes;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class SpellCheckNoteResult : FoundResult
    {
        private INote _result;
        private string _notetype = "";
        private string _noteOwnerString = "";

        /// <summary>
        /// Built once in the constructor for the owner kinds that create one. A master source or an
        /// unmatched owner leaves it null, and DoReplace passes it to the command creator as is.
        /// </summary>
        private readonly NoteItem _noteItem;
        private readonly IDataService _dataService;

        public SpellCheckNoteResult(INote result, IDataService dataService) : base(result)
        {
            _result = result;
            _dataService = dataService;
            var owner = (_result as IOwned).Owner;

            // Owner kinds are tested in this order; an owner matching none of them leaves both
            // strings empty.
            if (owner is IPerson p)
            {
                _notetype = GlobalStrings.PersonInSentence;
                if (_result.Type == NoteType.Research) //detail here to be like the wrapping buttons in the notes ui
                {
                    _notetype = GlobalStrings.Research;
                }
                _noteOwnerString = GetPersonNoteOwnerString(owner as IPerson);
                _noteItem = new NoteItem(p, result, result.Type);
            }
            else if (owner is IFact f)
            {
                // For a fact, the note type names the fact type, and the owner string comes from
                // the fact's own owner, one level further up.
                _notetype = string.Format(GlobalStrings.X_fact, f.Type.Label);
                NoteOwner noteOwner;
                // A fact on a person and a fact with any other owner both use NoteOwner.Fact; only
                // a fact on a relationship uses FactOnRelationship. Only the person and
                // relationship cases set an owner string.
                if ((f as IOwned).Owner is IPerson)
                {
                    _noteOwnerString = GetPersonNoteOwnerString((f as IOwned).Owner as IPerson);
                    noteOwner = NoteOwner.Fact;
                }
                else if ((f as IOwned).Owner is IRelationship)
                {
                    _noteOwnerString = GetRelationshipNoteOwnerString((f as IOwned).Owner as IRelationship);
                    noteOwner = NoteOwner.FactOnRelationship;
                }
                else
                {
                    noteOwner = NoteOwner.Fact;
                }
                _noteItem = new NoteItem(f, result, noteOwner);
            }
            else if (owner is IRelationship r)
            {
                _notetype = GlobalStrings.RelationshipInSentence;
                _noteOwnerString = GetRelationshipNoteOwnerString(r);
                // Relationship notes use the two-argument constructor, which fixes NoteType at
                // None instead of taking the note's type.
                _noteItem = new NoteItem(r, result);
            }
            else if (owner is ICitation c)
            {
                _notetype = GlobalStrings.SourceCitationInSentence;
                _noteOwnerString = c.ToString();
                _noteItem = new NoteItem(c, result, result.Type);
            }
            else if (owner is IMasterSource m)
            {
                _notetype = GlobalStrings.SourceTitleTitleInSentence;
                _noteOwnerString = m.ToString();
            }
            else if (owner is IMedia media)
            {
                _notetype = GlobalStrings.MediaLabelInSentence;
                _noteOwnerString = media.ToString();
                _noteItem = new NoteItem(media, result, result.Type);
            }
        }

        private string GetRelationshipNoteOwnerString(IRelationship r)
        {
            // A missing partner is shown as the lowercased Unknown text, so a relationship with no
            // secondary person still formats.
            string primaryName = r.Primary != null ? (r.Primary.Name.ToString()) : GlobalStrings.Unknown.ToLower();
            string secondaryName = r.Secondary != null ? (r.Secondary.Name.ToString()) : GlobalStrings.Unknown.ToLower();
            return string.Format(GlobalStrings.TheRelationshipOf, primaryName, secondaryName);
        }

        private string GetPersonNoteOwnerString(IPerson p)
        {
            // Gives the name followed by the person's "ls" formatted string in parentheses.
            return $"{p.Name.ToString()} ({p.ToString("ls")})";
        }

        public override void DoFind(bool next)
        {
        }

        public override bool DoReplace(string replaceText)
        {
            using (var cmd = NoteCommandCreator.Create<CommandEditNote>(_noteItem, _dataService))
            {

                // The replacement string is assigned to the note as given, while the command built
                // from _noteItem is in scope.
                _result.Text = replaceText;
            }
            return true;
        }

        public override string WhatFound()
        {
            _doneMatching = true;
            return _result.Text;
        }

        public override string WhereFound()
        {
            return System.Text.RegularExpressions.Regex.Replace(string.Format(GlobalStrings.FoundInTheNoteFor, _notetype, _noteOwnerString), "<(.|\\n)*?>", string.Empty);
        }

        /// <summary>
        /// Carries the note, its owner object and a NoteOwner tag to the edit-note command. Each
        /// constructor fills Note and only the reference matching its owner kind, leaving the other
        /// owner properties null. The relationship and fact constructors set NoteType to None; the
        /// others copy the type passed in.
        /// </summary>
        private class NoteItem : INoteItemOwner
        {
            public NoteOwner NoteOwner { get; }

            public IPlace Place { get; }

            public IMedia Media { get; }

            public ICitation Source { get; }

            public IPerson Person { get; }

            public IFact Fact { get; }

            public IRelationship Relationship { get; }

            public INote Note { get; }

            public NoteType NoteType { get; }

            public NoteItem(IMedia media, INote note, NoteType noteType)
            {
                NoteOwner = NoteOwner.Media;
                Media = media;
                Note = note;
                NoteType = noteType;
            }

            public NoteItem(ICitation source, INote note, NoteType noteType)
            {
                NoteOwner = NoteOwner.Citation;
                Source = source;
                Note = note;
                NoteType = noteType;
            }

            public NoteItem(IPlace place, INote note, NoteType noteType)
            {
                NoteOwner = NoteOwner.Place;
                Place = place;
                Note = note;
                NoteType = noteType;
            }

            public NoteItem(IPerson person, INote note, NoteType noteType)
            {
                NoteOwner = NoteOwner.Person;
                Person = person;
                Note = note;
                NoteType = noteType;
            }

            public NoteItem(IRelationship rel, INote note)
            {
                NoteOwner = NoteOwner.Relationship;
                Relationship = rel;
                Note = note;
                NoteType = NoteType.None;
            }

            /// <summary>
            /// NoteOwner comes from the caller, so this one constructor serves facts on people
            /// (Fact) and facts on relationships (FactOnRelationship).
            /// </summary>
            public NoteItem(IFact fact, INote note, NoteOwner owner)
            {
                NoteOwner = owner;
                Fact = fact;
                Note = note;
                NoteType = NoteType.None;
            }

            public NoteItem(IPerson person, IFact fact, INote note)
            {
                NoteOwner = NoteOwner.Fact;
                Person = person;
                Fact = fact;
                Note = note;
                NoteType = NoteType.None;
            }

            public NoteItem(IRelationship rel, IFact fact, INote note)
            {
                NoteOwner = NoteOwner.FactOnRelationship;
                Relationship = rel;
                Fact = fact;
                Note = note;
                NoteType = NoteType.None;
            }
        }
    }
}
