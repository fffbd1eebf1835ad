/*
 * Read-only person row: an ID, a display name and birth text.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IPersonModel
    {
        string Birth { get; }
        int PersonId { get; }
        string Name { get; }
    }
}
