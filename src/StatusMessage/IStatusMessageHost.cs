/*
 * Host-side steps for showing a status message: start, stop and end display, font and panel setup
 * from an FtmStatusMessage, stepwise animation and positioning, and checks for opening and closing
 * animations.
 */
using FTM.Shared;
using System.Windows;

namespace FTM.UI.Common.StatusMessage
{
    public interface IStatusMessageHost
    {
        void StartDisplayMessage();
        void StopDisplayMessage();

        void EndDisplayMessage();

        void FinalizeAnimationStep();

        bool TrySetFont();
        void ConfigurePanelViewByMessage(FtmStatusMessage message);

        void AnimateMessage(int step);
        void SetMessagePosition(int value);

        bool CanAnimateOpen();
        bool CanAnimateClose();
    }
}
