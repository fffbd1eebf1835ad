using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	public enum StickyNoteStatus
	{
		New = 0,
		Read = 1,
		Completed = 2
	}

	/// <summary>A short note attached to a person by a user of the tree (its author).</summary>
	public interface IStickyNote
	{
		int ID { get; }
		/// <summary>The person the note is attached to.</summary>
		int PersonID { get; }
		string Text { get; }
		string Author { get; }
		string AuthorEmail { get; }
		/// <summary>The author's own person in the tree, when known.</summary>
		long? AuthorPersonID { get; }
		DateTime Date { get; }
		StickyNoteStatus Status { get; }
	}

	/// <summary>A person with sticky notes.</summary>
	public interface IStickyNoteContainer
	{
		int PersonId { get; }
		IPersonName Name { get; }
		StickyNoteManager StickyNoteManager { get; }
		IList<IStickyNote> GetStickyNotes();
		int GetStickyNoteCount();
		int GetUnreadStickyNoteCount();
		void RemoveStickyNote(IStickyNote note);
	}

	public class PersonStickyNoteCountChangedEventArgs : EventArgs
	{
		public PersonStickyNoteCountChangedEventArgs(PersonID personId, int count)
		{
			PersonID = personId;
			Count = count;
		}

		public PersonID PersonID { get; }
		/// <summary>The person's notes now.</summary>
		public int Count { get; }
	}

	public class StickyNotesUpdatedEventArgs : EventArgs
	{
		public StickyNotesUpdatedEventArgs(PersonID personId, IList<IStickyNote> added, IList<IStickyNote> updated, IList<int> deletedIds)
		{
			PersonID = personId;
			Added = added;
			Updated = updated;
			DeletedIds = deletedIds;
		}

		public PersonID PersonID { get; }
		public IList<IStickyNote> Added { get; }
		public IList<IStickyNote> Updated { get; }
		public IList<int> DeletedIds { get; }
	}

	/// <summary>The sticky notes of a tree; tells when a person's notes change.</summary>
	public abstract class StickyNoteManager
	{
		public event EventHandler<PersonStickyNoteCountChangedEventArgs> PersonStickyNoteCountChanged;
		public event EventHandler<StickyNotesUpdatedEventArgs> StickyNotesUpdated;

		public abstract IList<IStickyNote> GetStickyNotes(PersonID personId);
		public abstract int GetStickyNoteCount(PersonID personId);
		public abstract int GetUnreadStickyNoteCount(PersonID personId);
		/// <summary>Marks the note read.</summary>
		public abstract void ReadStickyNote(IStickyNote note);
		public abstract void RemoveStickyNote(IStickyNote note);

		protected void OnUpdated(PersonID personId, IList<IStickyNote> added, IList<IStickyNote> updated, IList<int> deletedIds)
		{
			StickyNotesUpdated?.Invoke(this, new StickyNotesUpdatedEventArgs(personId, added, updated, deletedIds));
			PersonStickyNoteCountChanged?.Invoke(this, new PersonStickyNoteCountChangedEventArgs(personId, GetStickyNoteCount(personId)));
		}
	}
}
