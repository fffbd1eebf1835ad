/*
 * Supplies the people filter dialog with fact types and their criteria. Fact types come from the
 * data service's fact table and are wrapped as UI decorators. FilterGroups picks which set is
 * returned, and the Other group is made of fixed localized entries rather than stored facts.
 * Criteria and operations come from static StorageOperations lookups. The exception is non-custom
 * facts, whose criteria list is built here from the fact's date, place, description and any-data
 * flags.
 */
using System.Collections.Generic;
using System.Linq;
using FTM.Data.DB.SQLite;
using MyFamily.Shared.Interfaces;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.Shared;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services
{
    public class FiltersService : IFiltersService
    {
        /// <summary>
        /// Data service that supplies the fact type table; set once in the constructor.
        /// </summary>
        private readonly IDataService _dataManager;
        public FiltersService(IDataService service)
        {
            _dataManager = service;
        }

        #region Public

        /// <summary>
        /// Get Fact By Fact ID
        /// </summary>
        /// <param name="id">Fact id</param>
        /// <returns>IFactType</returns>
        public IFactType GetFactById(int id)
        {
            // The int is cast straight to FactTypeID, and C# does not check that the value is a
            // defined member of the enum.
            return _dataManager.FactTypes.Get((FactTypeID)id);
        }

        /// <summary>
        /// Get All Facts Only
        /// </summary>
        /// <returns>IFact</returns>
        public IList<IFactTypeUIDecorator> GetAllFacts()
        {
            // Queries the fact types that match the full FactTypeInfo mask.
            var factTypes = _dataManager.FactTypes.FindAll(FactTypeInfo.FactTypeInfoMask);

            // Each fact type becomes an AllFields decorator with the flag true, and
            // ToList<IFactTypeUIDecorator> yields a list typed by the interface.
            return factTypes.Select(x => new FactTypeUIDecorator(x, FilterType.AllFields, true)).ToList<IFactTypeUIDecorator>();
        }

        /// <summary>
        /// Get criteria of the fact
        /// </summary>
        /// <returns>List of IFactTypePartModel</returns>
        public IList<IFactTypePartModel> LoadCriteria(IFactTypeUIDecorator factInfo)
        {
            // Custom facts take their criteria list from storage by CriteriaID and skip the flag
            // checks below.
            if (factInfo.IsCustom)
            {
                return StorageOperations.GetCriteriaByFilterID(factInfo.CriteriaID);
            }

            // For built-in facts, one criterion is added per flag, always in the order Date,
            // Place, Description, AnyData. For example, a fact with only HasDate and
            // HasDescription set gives [Date, Description], and a fact with no flags gives an
            // empty list rather than null.
            var list = new List<IFactTypePartModel>();

            if (factInfo.HasDate)
                list.Add(StorageOperations.GetFilterPartModel(FilterFactTypeInfo.Date));
            if (factInfo.HasPlace)
                list.Add(StorageOperations.GetFilterPartModel(FilterFactTypeInfo.Place));
            if (factInfo.HasDescription)
                list.Add(StorageOperations.GetFilterPartModel(FilterFactTypeInfo.Description));
            if (factInfo.HasAnyData)
                list.Add(StorageOperations.GetFilterPartModel(FilterFactTypeInfo.AnyData));

            return list;
        }

        /// <summary>
        /// Gets all the facts by FilterGroups
        /// </summary>
        /// <param name="vital">Vital fact or All</param>
        /// <returns>List of IFactTypeUIDecorator</returns>
        public IList<IFactTypeUIDecorator> LoadFilters(FilterGroups vital)
        {
            // Vital and Other build new lists on each call, while All reloads from the data
            // service.
            switch (vital)
            {
                case FilterGroups.Vital:
                    // Five fact types are fetched by fixed id and listed in this order with
                    // ManyPersons_IsFamily; ToList then copies them into an interface-typed list.
                    return new List<FactTypeUIDecorator>
                                 {
                                     new FactTypeUIDecorator(GetFactById(1), FilterType.ManyPersons_IsFamily, true),
                                     new FactTypeUIDecorator(GetFactById(48), FilterType.ManyPersons_IsFamily, true),
                                     new FactTypeUIDecorator(GetFactById(2), FilterType.ManyPersons_IsFamily, true),
                                     new FactTypeUIDecorator(GetFactById(4), FilterType.ManyPersons_IsFamily, true),
                                     new FactTypeUIDecorator(GetFactById(3), FilterType.ManyPersons_IsFamily, true),
                                 }.ToList<IFactTypeUIDecorator>();
                case FilterGroups.All:
                    return GetAllFacts();
                case FilterGroups.Other:
                    // These entries are built from localized label strings, not from stored facts,
                    // so no database lookup happens; each one carries its own FilterType and
                    // numeric arguments for the decorator.
                    return new List<FactTypeUIDecorator>
                                 {
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AnyFact, FilterType.FactType, 2, false, false, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AllDates, FilterType.AllDates, 10, false, true, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AllFields,FilterType.AllReasons, 11, false, true, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AllPlaces,FilterType.AllPlaces, 11, false, true, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AllDesc, FilterType.AllDescriptions, 11, false, true, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_AllNote,FilterType.AllNotes, 12, false, false, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_Media,FilterType.AllMedia, 11, false, false, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_MediaInfo,FilterType.MediaInfo, 11, false, false, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_MediaNote,FilterType.MediaNote, 11, false, false, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_SourceInfo,FilterType.SourceInfo, 12, false, false, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_SourceNote,FilterType.SourceNote, 11, false, false, true, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_SpouseCount, FilterType.ManyPersons_SpouseCount, 13, false, false, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_ChildRelNature, FilterType.ChildRelNature, 14, false, false, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_RelStatus, FilterType.Family_Status, 15, false, false, false, true),
                                    new FactTypeUIDecorator(GlobalStrings.PeopleFilter_OtherList_UnionRelNature, FilterType.UnionRelNature, 16, false, false, false, true)
                                }.ToList<IFactTypeUIDecorator>();
            }
            // Any FilterGroups value without a case above yields null, so callers must check for
            // it.
            return null;
        }

        /// <summary>
        /// Gets the operations of a criterion
        /// </summary>
        /// <param name="criteriaId">criteriaId</param>
        /// <returns>List of IFilterCriteria</returns>
        public IList<IFilterCriteria> LoadOperations(int criteriaId)
        {
            // Passes the criterion id straight to the static storage lookup, with no caching in
            // this service.
            return StorageOperations.GetOperationsByCriteriaID(criteriaId);
        }

        #endregion

    }
}
