/*
 * Two IFilterCriteria implementations carry an operation's id, name, enable options and predefined
 * values. The generic one stores a typed list and exposes it as objects.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class FilterCriteriaModel : IFilterCriteria
    {
        /// <summary>
        /// Internal setters let only this assembly fill these values after construction. Criteria
        /// is fixed by the constructor.
        /// </summary>
        public int OperationId { get; internal set; }
        public string Name { get; internal set; }

        public EnableOptions Options { get; internal set; }
        public IReadOnlyList<object> PredefList { get; internal set; }
        public FilterCriteria Criteria { get; private set; }
        public FilterCriteriaModel(FilterCriteria criteria)
        {
            Criteria = criteria;
        }
    }

    
   
        public class FilterCriteriaModel<T>:IFilterCriteria
        {
        public IReadOnlyList<T> GenericPredfList { get; set; }
        public int OperationId { get; internal set; }
        public string Name { get; internal set; }

        public EnableOptions Options { get; internal set; }

        public IReadOnlyList<object> PredefList
        {
            // Every read casts each element into a new list, so changes to the returned list never
            // reach GenericPredfList.
            get { return GenericPredfList.Cast<object>().ToList(); }
        }
      
            public FilterCriteria Criteria { get; private set; }
            public FilterCriteriaModel(FilterCriteria criteria)
            {
                Criteria = criteria;
            }
        }
   
}
