/*
 * Keeps the people filter dialog's filters in the database and mirrors them in a thread-safe
 * in-memory list. InitializeRootFilter first creates a system dynamic filter as the root, and each
 * added filter becomes an item under it, stored with its serialized JSON, the SQL generated from
 * that JSON and a mask of invalidating tables. ExecuteFilter asks the filter manager for matching
 * person IDs and raises DescriptionLoading before and after. Remove and Clear delete from the
 * database and the list together. Adding filters and reading or renaming the root need the root to
 * exist first.
 */
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.DataObjectProvider;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.UI.Common.PeopleFilterDialogWPF.Collections;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Models;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services
{
    internal class FiltersInDBService
    {
        #region Public Field

        /// <summary>
        /// ExecuteFilter treats any negative ID, such as this one, as a request to run the root
        /// filter.
        /// </summary>
        public static int RootFilter = -1;

        #endregion

        #region Private Field

        private IDataService _dataService;
        private IDbDynamicFilterManager _dataManager;
        private IDbDynamicFilterItemManager _dataItemManager;
        private SafeThreadList<IDTOFilter> filterList;
        private SQLGenerator _sqlGenerator;
        private InvalidatingTablesGenerator _invalidatingTablesGenerator;
        /// <summary>
        /// The empty delegate lets Invoke run without a null check when nothing has subscribed.
        /// </summary>
        public event EventHandler<DescriptionLoadingArgs> DescriptionLoading = delegate { };
        #endregion

        #region Private Property

        /// <summary>
        /// Root filter is needed to store all filters. 
        /// </summary>
        private IDbDynamicFilter _rootFilter;

        #endregion

        #region Constructor

        public FiltersInDBService(IDataService dataService)
        {
            _dataService = dataService;
            // The service must be a DataManager; otherwise the cast gives null and reading NextDB
            // throws.
            _dataManager = (dataService as DataManager).NextDB.DbDynamicFilterManager;
            _dataItemManager = (dataService as DataManager).NextDB.DbDynamicFilterItemManager;
            filterList = new SafeThreadList<IDTOFilter>();
            _sqlGenerator = new SQLGenerator(dataService);
            _invalidatingTablesGenerator = new InvalidatingTablesGenerator(dataService);
        }

        /// <summary>
        /// Initialize root filter. Root filter is needed to store all filters. 
        /// </summary>
        public async void InitializeRootFilter(string name)
        {
            // Once the root has been created, later calls do nothing.
            if (_rootFilter == null)
            {
                await Task.Run(() =>
                {
                    // The root starts with an empty ID list and is stored as a system filter.
                    _rootFilter = _dataManager.AddDynamicFilter(new List<long>(), name, DynamicFilterType.System);
                    // The root is the list's first entry, the one Clear and the filter list skip.
                    filterList.Add(new DTOFilter((int)_rootFilter.ID, name));
                });
            }
        }

        #endregion

        #region Remove filter from db and from collection

        public void Remove(IDTOFilter dto)
        {
            // The database record is deleted only if it exists, but the list entry is dropped by
            // ID either way.
            var filterInDB = _dataManager.Get(dto.ID);
            if (filterInDB != null)
            {
                _dataManager.RemoveObject(filterInDB);
            }
            filterList.Remove(x => x.ID.Equals(dto.ID));
        }

        public void RemoveRange(IEnumerable<IDTOFilter> filters)
        {
            foreach (var filter in filters)
            {
                Remove(filter);
            }
        }

        public void Clear(bool removeRootFilter = false)
        {
            // Skip(1) leaves out the first list entry, the root, unless removeRootFilter is true.
            RemoveRange(removeRootFilter ? ((IEnumerable<IDTOFilter>)filterList) :
                                           ((IEnumerable<IDTOFilter>)filterList).Skip(1));
        }
        #endregion

        #region Info about filter

        public async Task<IDTOFilter> AddDynamicFilter(dynamic json, int v1, int v2, bool isInclude, string filterName)
        {
            // Items are stored under the root's ID, so they cannot be added before the root
            // exists.
            if (_rootFilter == null) { throw new InvalidOperationException("The root filter was not initialized."); }

            return await Task.Run(delegate
            {
                // The include flag is stored as an integer, 1 for include and 0 for exclude.
                int isIncludeInt = isInclude ? 1 : 0;

                // The same JSON is used three times: it is serialized for storage, turned into SQL
                // and mapped to the tables whose changes invalidate the filter. The manager's
                // result becomes the DTO's ID source.
                var dto = new DTOFilter(_dataItemManager.AddDynamicFilterItem(_rootFilter.ID, GetStringFromJSON(json), GetSqlRequest(json), v1, v2, isIncludeInt, GetInvalidatingTables(json), 0), filterName);
                filterList.Add(dto);
                return dto;
            });
        }

        public async Task<IDTOFilter> AddDynamicFilter(dynamic json, bool isInclude, string filterName)
        {
            // This overload passes 0 for both numeric arguments.
            return await AddDynamicFilter(json, 0, 0, isInclude, filterName);
        }

        /// <summary>
        /// Execute the filter. 
        /// </summary>
        /// <param name="filterId">Filter ID</param>
        public async Task<IList<long>> ExecuteFilter(int filterId)
        {
            // A negative ID, for example -1, is replaced by the root filter's ID.
            if (filterId < 0)
            {
                filterId = (int)_rootFilter.ID;
            }

            DescriptionLoading.Invoke(this, new DescriptionLoadingArgs("Began executing filter..."));
            var result = await Task.Run(() => _dataManager.GetDynamicFilterPersons(filterId));
            DescriptionLoading.Invoke(this, new DescriptionLoadingArgs("Executing filter complite."));
            // The person IDs are copied into a list for the caller.
            return result.ToList();
        }

        public async Task<IList<long>> ExecuteFilter(IDTOFilter filter)
        {
            return await ExecuteFilter(filter.ID);
        }

        public void SetNameRootFilter(string name)
        {
            // The name is saved to the database first, then copied to the cached root entry so
            // GetNameRootFilter sees it.
            var obj = _dataManager.Get((int)_rootFilter.ID);
            obj.Name = name;
            _dataManager.SaveObject(obj);
            var rootDto = filterList.FirstOrDefault(x => x.ID.Equals(_rootFilter.ID));
            if (rootDto != null)
            {
                rootDto.Name = name;
            }
        }

        public string GetNameRootFilter()
        {
           // Returns null when the root entry is no longer in the list, for example after
           // Clear(true).
           return filterList.FirstOrDefault(x => x.ID.Equals(_rootFilter.ID))?.Name;
        }

        public IList<IDTOFilter> GetFilterList()
        {
            // Returns a copy, so callers who change it leave the internal list as it is.
            return filterList.ToList();
        }

        #endregion

        #region Private Method
        private string GetSqlRequest(dynamic json)
        {
            return _sqlGenerator.GenerateSQL(json);
        }

        private TableIDMask GetInvalidatingTables(dynamic json)
        {
            return _invalidatingTablesGenerator.GetInvalidatingTables(json);
        }

        private string GetStringFromJSON(dynamic json)
        {
            return JsonConvert.SerializeObject(json);
        }

        #endregion
    }
}
