/*
 * Filter data source: facts come wrapped as IFactTypeUIDecorator, LoadCriteria turns one into
 * parts, and LoadOperations takes a criteria ID such as a part's CriteriaID; GetFactById returns
 * an undecorated IFactType.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface
{
    public interface IFiltersService
    {
        IList<IFactTypeUIDecorator> GetAllFacts();
        IFactType GetFactById(int id);
        IList<IFactTypePartModel> LoadCriteria(IFactTypeUIDecorator factInfo);
        IList<IFactTypeUIDecorator> LoadFilters(FilterGroups vital);
        IList<IFilterCriteria> LoadOperations(int criteriaId);
    }
}
