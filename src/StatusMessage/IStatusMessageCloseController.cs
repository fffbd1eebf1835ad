/*
 * Toggles whether a status message may close; CanClose reports the current setting.
 */
namespace FTM.UI.Common.StatusMessage
{
    public interface IStatusMessageCloseController
    {
        void DenyClose();
        void AllowClose();

        bool CanClose { get; }
    }
}
