/*
 * Contract for a sticky-note indicator view model: visibility, note count and unread state, a
 * command that opens notes at a screen point, and person selection.
 */
using System.Windows;
using FTM.Shared;
using MyFamily.Shared;

namespace FTM.UI.Common.StickyNotes
{
    public interface IStickyNotesWidgetViewModel
    {
        bool IsVisible { get; set; }
        int StickyNotesCount { get; set; }
        bool HasUnreadStickyNotes { get; set; }
        RelayCommand<Point> ShowStickyNoteContent { get; }

        void SetSelectedPerson(IStickyNoteContainer stickyNoteContainer);
    }
}
