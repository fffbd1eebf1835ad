using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.Data.DB.SQLite;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    /// <summary>
    /// Holds one criterion of a fact filter, such as date or place, and its options.
    /// </summary>
    public class FactTypePartModel : IFactTypePartModel
    {
        private int _criteriaId;

        /// <summary>
        /// With the defaults, an empty label and a criteria id of -1 make CriteriaID fall back to
        /// ID.
        /// </summary>
        public FactTypePartModel(FilterFactTypeInfo filterPart, int id, bool hasAltrFact, bool hasBinaty, string label = "", int criteriaId = -1)
        {
            ID = id;
            FilterPart = filterPart;
            CriteriaID = criteriaId;
            HasAlternateFact = hasAltrFact;
            HasBinaryOperators = hasBinaty;
            // An unknown part has no standard name, so the given label is used instead.
            if (FilterPart == FilterFactTypeInfo.None)
            {
                Name = label;
                return;
            }
            Name = GlobalStaticFiltersFunctions.FilterPartToString(filterPart);
        }
        /// <summary>
        /// Gets сriterion identifier within criteria collection
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        /// Gets criterion name
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets fact type information
        /// </summary>
        public FilterFactTypeInfo FilterPart { get; private set; }
        /// <summary>
        /// Gets whether the criterion has an altrfact state if true
        /// </summary>
        public bool HasAlternateFact { get; private set; }
        /// <summary>
        /// Gets whether the criterion add string to make binary operator
        /// </summary>
        public bool HasBinaryOperators { get; private set; }
        /// <summary>
        /// Gets identifier used to Create Or Edit Rows
        /// In Custom AND and EditCriteria sections
        /// </summary>
        public int CriteriaID
        {
            // Zero or a negative value means no criteria id was set, so ID is used; for example ID
            // 3 with criteriaId -1 gives 3.
            get { return _criteriaId <= 0 ? ID : _criteriaId; }
            private set
            {
                _criteriaId = value;
            }
        }
    }
}
