/*
 * Drives a three-step filter choice: the filters of a group, then the criteria parts of the chosen
 * filter, then the operations of the chosen part. Each result comes from the service and is pushed
 * to listeners through an event rather than returned. The chosen filter and part stay in fields,
 * and GenerateJSON reads both of them. So ChangedSelectedFilter and a part selection must happen
 * before GenerateJSON is called.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared;
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class FilterByCriteriaModel : IFilterByCriteriaModel
    {
        private IFiltersService _service;
        private FilterGroups selectedGroup;
        private IFactTypeModel selectedFilter;
        private IFactTypePartModel selectfilterPart;
        public dynamic JSON { get; private set; }
        /// <summary>
        /// Starting each event with an empty delegate lets Invoke run without a null check when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<FilterListEventArgs> UpdatedFilters = delegate { };
        public event EventHandler<FilterCriteriaArgs> UpdatedFilterCriteria = delegate { };
        public event EventHandler<FilterOperationsArgs> UpdatedFilterOprations = delegate { };
        public FilterByCriteriaModel(IFiltersService service)
        {
            _service = service;
        }

        public void ChangedSelectedFilter(IFactTypeModel factType)
        {
            selectedFilter = factType;
            // A fact without criteria publishes an empty part list and selects a placeholder part
            // at once. Its FilterPart is None, so operations still load and GenerateJSON leaves
            // FactTypeInfo out.
            if (factType.Fact.HasCriteria)
                OnUpdatedFilterPart(_service.LoadCriteria(factType.Fact));
            else
            {
                OnUpdatedFilterPart(new List<IFactTypePartModel>());
                ChangedSeletedFilterCriteria(new FactTypePartModel(FTM.Data.DB.SQLite.FilterFactTypeInfo.None,
                factType.Fact.CriteriaID,
                factType.Fact.HasAlternateFact,
                factType.Fact.HasBinaryOperators, "", -1));
            }

        }

        public void ChangedSeletedFilterCriteria(IFactTypePartModel filterPart)
        {
            selectfilterPart = filterPart;
            // A null part still replaces the stored selection, but no operations event is raised.
            if (filterPart == null) { return; }
            OnUpdatedFilterCriteria(
                _service.LoadOperations(filterPart.CriteriaID));
        }

        public void LoadFilters(FilterGroups @group)
        {
            selectedGroup = group;
            var list = _service.LoadFilters(@group);
            // Each loaded item is wrapped in a FactTypeModel before the list is sent to listeners.
            OnUpdatedFilters(list.Select(x => new FactTypeModel(x)).ToList<IFactTypeModel>());
        }

        /// <summary>
        /// Starts from a fresh PrepareJson object and adds optional members only when they are
        /// given. Value is added when it is not null, MatchAll when it has a value, and
        /// PredefinedValue when it is 0 or more (the default -1 leaves it unset).
        /// IncludeAlternateFact is added only when true.
        /// </summary>
        public void GenerateJSON(string value,
            bool? matchAll,FilterCriteria filterCriteria, int predefEnumVal = -1, bool isAlternate=false)
        {
            dynamic tempJSON = GlobalStaticFiltersFunctions.PrepareJson();
            tempJSON.Type = selectedFilter.Fact.FilterType;
            if (selectfilterPart.FilterPart != FTM.Data.DB.SQLite.FilterFactTypeInfo.None)
                tempJSON.FactTypeInfo = selectfilterPart.FilterPart;
            tempJSON.Conditions = filterCriteria;
            if (value != null)
                tempJSON.Value = value;
            if (matchAll.HasValue)
                tempJSON.MatchAll = matchAll;
            // Custom facts get no FactType member. Only built-in facts identify themselves by ID.
            if (!selectedFilter.Fact.IsCustom)
                tempJSON.FactType = selectedFilter.Fact.ID;
            if(predefEnumVal>=0)
                tempJSON.PredefinedValue = predefEnumVal;
            if (isAlternate)
                tempJSON.IncludeAlternateFact = isAlternate;
            // The JSON property is replaced only after every member has been set, so readers never
            // see a half-built object.
            JSON = tempJSON;
        }

        private void OnUpdatedFilters(IList<IFactTypeModel> filterlist)
        {
            UpdatedFilters.Invoke(this, new FilterListEventArgs(filterlist));
        }

        private void OnUpdatedFilterPart(IList<IFactTypePartModel> filterCriteriaModels)
        {
            UpdatedFilterCriteria.Invoke(this, new FilterCriteriaArgs(filterCriteriaModels));
        }

        private void OnUpdatedFilterCriteria(IList<IFilterCriteria> filterOperationModels)
        {
            UpdatedFilterOprations.Invoke(this, new FilterOperationsArgs(filterOperationModels));
        }
    }
}
