using System;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	public class PersonStickyNoteCountChangedEventArgs : EventArgs
	{
		public PersonStickyNoteCountChangedEventArgs(PersonID personId) { PersonID = personId; }
		public PersonID PersonID { get; }
	}

	public class StickyNotesUpdatedEventArgs : EventArgs
	{
		public StickyNotesUpdatedEventArgs(PersonID personId) { PersonID = personId; }
		public PersonID PersonID { get; }
	}

	/// <summary>The sticky notes of the open tree: tells when a person's notes change.</summary>
	public class StickyNoteManager
	{
		public event EventHandler<PersonStickyNoteCountChangedEventArgs> PersonStickyNoteCountChanged;
		public event EventHandler<StickyNotesUpdatedEventArgs> StickyNotesUpdated;

		protected void OnPersonStickyNoteCountChanged(PersonID personId) => PersonStickyNoteCountChanged?.Invoke(this, new PersonStickyNoteCountChangedEventArgs(personId));

		protected void OnStickyNotesUpdated(PersonID personId) => StickyNotesUpdated?.Invoke(this, new StickyNotesUpdatedEventArgs(personId));
	}

	/// <summary>An object that carries sticky notes (a person).</summary>
	public interface IStickyNoteContainer
	{
		StickyNoteManager StickyNoteManager { get; }
		int GetStickyNoteCount();
		int GetUnreadStickyNoteCount();
	}
}
