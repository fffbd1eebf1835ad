/*
 * Fact-type entry that exposes its IFactTypeUIDecorator alongside a numeric ID and a display
 * label.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IFactTypeModel
    {
        IFactTypeUIDecorator Fact { get; }
        int ID { get; }
        string Label { get; }
    }
}
