/*
 * Contract for the criteria-filter model: LoadFilters and the two selection-change methods take
 * input, three Updated events carry changes out, and GenerateJSON takes the entered filter
 * settings.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using MyFamily.Shared;
using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IFilterByCriteriaModel
    {
        /// <summary>
        /// Typed as object, so consumers must cast or serialize it themselves.
        /// </summary>
        object JSON { get; }

        event EventHandler<FilterCriteriaArgs> UpdatedFilterCriteria;
        event EventHandler<FilterOperationsArgs> UpdatedFilterOprations;
        event EventHandler<FilterListEventArgs> UpdatedFilters;

        void ChangedSeletedFilterCriteria(IFactTypePartModel model);
        void LoadFilters(FilterGroups vital);
        void ChangedSelectedFilter(IFactTypeModel model);
        /// <summary>
        /// matchAll is a nullable bool, so callers can pass null as a third state besides true and
        /// false.
        /// </summary>
        void GenerateJSON(string value, bool? matchAll,FilterCriteria criteria, int predefValue, bool isAlternateFactChecked);
    }
}
