/*
 * Wraps a fact type, or a custom filter entry, with the flags a people-filter UI reads to decide
 * which criteria, alternate-fact and binary-operator options to offer. The fact-type constructor
 * either applies fixed settings for two particular IDs through InitFactTypeUIDecorator, or copies
 * the type's info and derives the Has flags from its FactTypeInfo bits in InitBooleanProperties.
 * The custom constructor goes straight to InitFactTypeUIDecorator.
 */
using FTM.Data.DB.SQLite;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public class FactTypeUIDecorator : IFactTypeUIDecorator
    {
        public FactTypeUIDecorator(IFactType factType, FilterType filterType = FilterType.AllPersons, bool hasAnyData = true)
        {
            // The two listed IDs skip InitBooleanProperties, so their HasDate, HasPlace,
            // HasDescription and HasAnyData stay false and hasAnyData is ignored; every other ID
            // keeps CriteriaID at 0.
            switch (factType.ID)
            {
                case var id when id.Equals(FactTypeID.BirthDupH):
                    InitFactTypeUIDecorator(factType.Label, (int)factType.ID, factType.Info, filterType, 1, false, true, true, false);
                    break;

                case var id when id.Equals(FactTypeID.EducationAttendance):
                    InitFactTypeUIDecorator(factType.Label, (int)factType.ID, factType.Info, filterType, 3, false, false, false, false);
                    break;

                default:
                    FactTypeInfo = factType.Info;
                    FilterType = filterType;
                    ID = (int)factType.ID;
                    Label = factType.Label;
                    HasAnyData = hasAnyData;
                    InitBooleanProperties();
                    break;
            }
        }

        public FactTypeUIDecorator(string label, FilterType filterType, int criteriaId, bool hasCriteria, bool hasAlternateFact, bool hasBinary, bool isCustom = true)
        {
            // Custom entries have no stored fact type, so ID is -1 and FactTypeInfo carries only
            // the Custom bit.
            InitFactTypeUIDecorator(label, -1, FactTypeInfo.None | FactTypeInfo.Custom, filterType, criteriaId, hasCriteria, hasAlternateFact, hasBinary, isCustom);
        }

        private void InitFactTypeUIDecorator(string label, int id, FactTypeInfo factTypeInfo, FilterType filterType, int criteriaId, bool hasCriteria, bool hasAlternateFact, bool hasBinary, bool isCustom = true)
        {
            Label = label;
            ID = id;
            FactTypeInfo = factTypeInfo;
            FilterType = filterType;

            HasCriteria = hasCriteria;
            HasAlternateFact = hasAlternateFact;
            HasBinaryOperators = hasBinary;

            CriteriaID = criteriaId;
            IsCustom = isCustom;
        }


        public bool HasCriteria { get; set; }
        public bool HasAlternateFact { get; set; }
        public bool HasBinaryOperators { get; set; }
        public bool HasAnyData { get; set; }
        public bool HasDescription { get; set; }
        public bool HasPlace { get; set; }
        public bool HasDate { get; set; }
        public string Label { get; set; }
        public int ID { get; set; }
        public bool IsCustom { get; set; }
        public int CriteriaID { get; set; }
        public FactTypeInfo FactTypeInfo { get; private set; }
        public FilterType FilterType { get; private set; }


        private void InitBooleanProperties()
        {
            HasDate = ((FactTypeInfo & FactTypeInfo.Date) != FactTypeInfo.None);
            HasPlace = ((FactTypeInfo & FactTypeInfo.Place) != FactTypeInfo.None);
            HasDescription = ((FactTypeInfo & FactTypeInfo.Description) != FactTypeInfo.None);

            // Example: Info with just the Date bit and hasAnyData false gives HasDate true and so
            // HasCriteria true; no Date, Place or Description bit with hasAnyData false gives
            // HasCriteria false.
            HasCriteria = HasDate || HasPlace || HasDescription || HasAnyData;
            IsCustom = false;


        }
    }
}
