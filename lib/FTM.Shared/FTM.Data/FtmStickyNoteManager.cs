/*
 * Reads a tree file's StickyNote table through TreeDb and turns each row into an immutable
 * FtmStickyNote. The counts are single COUNT(*) queries filtered by person and status. Marking a
 * note read runs one UPDATE, and removing it runs one DELETE. Each raises OnUpdated only when a
 * row was affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	public class FtmStickyNote : IStickyNote
	{
		public FtmStickyNote(Dictionary<string, object> r)
		{
			ID = (int)Row.L(r, "ID");
			PersonID = (int)Row.L(r, "PersonID");
			Text = Row.S(r, "Text");
			Author = Row.S(r, "Author");
			AuthorEmail = Row.S(r, "AuthorEmail");
			// Unlike the other integer columns, a database null stays null here rather than
			// becoming the 0 that Row.L would give.
			AuthorPersonID = r["AuthorPersonID"] == null ? (long?)null : Row.L(r, "AuthorPersonID");
			// Date is stored as text and parsed with the current culture's rules, so text that
			// isn't a date makes the constructor throw.
			Date = DateTime.Parse(Row.S(r, "Date"));
			Status = (StickyNoteStatus)Row.L(r, "Status");
		}

		public int ID { get; }
		public int PersonID { get; }
		public string Text { get; }
		public string Author { get; }
		public string AuthorEmail { get; }
		public long? AuthorPersonID { get; }
		public DateTime Date { get; }
		public StickyNoteStatus Status { get; }
	}

	/// <summary>The sticky notes kept in the tree's StickyNote table.</summary>
	public class FtmStickyNoteManager : StickyNoteManager
	{
		private readonly TreeDb _db;

		public FtmStickyNoteManager(TreeDb db) { _db = db; }

		/// <summary>The person's notes, oldest first.</summary>
		public override IList<IStickyNote> GetStickyNotes(PersonID personId)
			=> _db.Query("SELECT * FROM StickyNote WHERE PersonID = $p0 ORDER BY Date, ID", (int)personId).Select(r => (IStickyNote)new FtmStickyNote(r)).ToList();

		public override int GetStickyNoteCount(PersonID personId)
			=> Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM StickyNote WHERE PersonID = $p0", (int)personId));

		public override int GetUnreadStickyNoteCount(PersonID personId)
			=> Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM StickyNote WHERE PersonID = $p0 AND Status = $p1", (int)personId, (int)StickyNoteStatus.New));

		/// <summary>The person's notes not yet completed (new or read).</summary>
		public int GetNotCompletedStickyNoteCountByPersonId(int personId)
			=> Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM StickyNote WHERE PersonID = $p0 AND Status <> $p1", personId, (int)StickyNoteStatus.Completed));

		public override void ReadStickyNote(IStickyNote note)
		{
			// The Status = New condition turns this into a no-op for notes already read or
			// completed. OnUpdated fires only on a real New-to-Read change, with the row re-read
			// so listeners get the stored status.
			if (_db.Execute("UPDATE StickyNote SET Status = $p0 WHERE ID = $p1 AND Status = $p2", (int)StickyNoteStatus.Read, note.ID, (int)StickyNoteStatus.New) > 0)
				OnUpdated(note.PersonID, new List<IStickyNote>(), new List<IStickyNote> { new FtmStickyNote(_db.Row("StickyNote", note.ID)) }, new List<int>());
		}

		public override void RemoveStickyNote(IStickyNote note)
		{
			if (_db.Execute("DELETE FROM StickyNote WHERE ID = $p0", note.ID) > 0)
				OnUpdated(note.PersonID, new List<IStickyNote>(), new List<IStickyNote>(), new List<int> { note.ID });
		}
	}
}
