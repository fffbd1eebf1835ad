/*
 * Reads the sticky note the sample tree stores on John after closing and reopening the file. It
 * then marks the note read and removes it, watching the counts and the count-changed event.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using MyFamily.Shared;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>Sticky notes kept in the tree, as the notes popup and the people index read them.</summary>
	[Collection("Tree file")]
	public class StickyNoteTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void StickyNoteIsReadBackMarkedReadAndRemoved()
		{
			string path = NewPath();
			// The sample is written and closed first, so the note comes from the file.
			DataManager.CreateSample(path).Dispose();
			using (var dm = new DataManager(path))
			{
				var john = (IStickyNoteContainer)dm.People.Get(1);
				IStickyNote note = john.GetStickyNotes().Single();
				Assert.Equal("Margaret Smith", note.Author);
				Assert.Equal(7, note.AuthorPersonID);
				Assert.Equal(1, john.GetUnreadStickyNoteCount());
				int? countAfter = null;
				john.StickyNoteManager.PersonStickyNoteCountChanged += (s, e) => countAfter = e.Count;

				john.StickyNoteManager.ReadStickyNote(note);
				Assert.Equal(0, john.GetUnreadStickyNoteCount());
				// Reading clears the unread count, but the note stays not completed: read and
				// completed are counted apart.
				Assert.Equal(1, ((FtmStickyNoteManager)john.StickyNoteManager).GetNotCompletedStickyNoteCountByPersonId(1));
				john.RemoveStickyNote(note);
				Assert.Equal(0, john.GetStickyNoteCount());
				// Removing the note raised the event with the new count of zero.
				Assert.Equal(0, countAfter);
			}
		}
	}
}
