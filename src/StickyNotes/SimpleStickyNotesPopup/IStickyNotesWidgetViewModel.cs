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

        /// <summary>
        /// ID of the selected person's note container; 0 when no person is selected.
        /// </summary>
        int CurrentContainerID { get; }
    }
}
