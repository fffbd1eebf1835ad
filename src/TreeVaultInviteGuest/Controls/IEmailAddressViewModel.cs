/*
 * Bindable email entry: editable Name, Email and IsEditMode, plus read-only Formatted text.
 */
using System.ComponentModel;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
    public interface IEmailAddressViewModel : INotifyPropertyChanged
    {
        string Name { get; set; }
        string Email { get; set; }
        string Formatted { get; }
        bool IsEditMode { get; set; }
    }
}
