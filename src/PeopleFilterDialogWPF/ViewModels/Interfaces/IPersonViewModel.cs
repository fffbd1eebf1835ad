/*
 * Person view model exposing name and birth text, with its IPersonModel available through Model.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels.Interfaces
{
    public interface IPersonViewModel
    {
        string Birth { get; }
        IPersonModel Model { get; }
        string Name { get; }
    }
}
