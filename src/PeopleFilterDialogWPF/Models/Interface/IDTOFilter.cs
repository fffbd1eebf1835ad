/*
 * Minimal filter shape: a numeric ID paired with a display name, both settable.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IDTOFilter
    {
        int ID { get; set; }
        string Name { get; set; }
    }
}
