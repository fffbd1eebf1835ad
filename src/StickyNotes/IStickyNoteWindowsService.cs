/*
 * Shows a sticky-note container at a WPF Point and closes all shown notes.
 */
using FTM.UI.Common.StickyNotes;
using MyFamily.Shared;
using System.Windows;

namespace FTM.UI.Common.StickyNotes
{
    public interface IStickyNoteWindowsService
    {
        void Show(IStickyNoteContainer stickyNoteContainer, Point position);

        void CloseAll();
    }
}
