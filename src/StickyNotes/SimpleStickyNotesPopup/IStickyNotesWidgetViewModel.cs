using FTM.Shared;
using FTM.UI.Common.StickyNotes;
using System.Windows;

namespace FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup
{
    public interface IStickyNotesWidgetViewModel
    {
        /// <summary>
        /// Command taking the point at which to show the note.
        /// </summary>
        RelayCommand<Point> ShowStickyNoteContent { get; }
    }
}
