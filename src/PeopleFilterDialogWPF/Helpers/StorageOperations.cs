/*
 * Answers which criteria a filter offers and which comparison operations each criterion offers,
 * using fixed in-memory tables. GetCriteriaByFilterID looks up a filter id in CustomFilterList and
 * resolves each listed id through CriteriaList. GetOperationsByCriteriaID does the same with
 * CustomCriteriaList and OperationList, and GetFilterPartModel maps a FilterFactTypeInfo straight
 * to a CriteriaList entry. The tables are tied together by ids: an id listed in one table must
 * exist as a key in the next, or the lookup throws IndexOutOfRangeException. Each call builds a
 * new list, but the operation items in it are the objects stored in OperationList, so all callers
 * share those instances.
 */
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using FTM.UI.Common.PeopleFilterDialogWPF.Models;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using MyFamily.Shared;
using FilterFactTypeInfo = FTM.Data.DB.SQLite.FilterFactTypeInfo;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public static class StorageOperations
    {

        /// <summary>
        /// Maps a filter id to the CriteriaList keys it offers, in the order they are returned.
        /// Filters 0 and 2 both list keys 0 to 3. Filter 1 has an empty list, so
        /// GetCriteriaByFilterID(1) returns an empty list rather than throwing. Any id not listed
        /// here, such as 3, throws.
        /// </summary>
        private static Dictionary<int, List<int>> CustomFilterList  = new Dictionary<int, List<int>>()
        {
            {
                0, new List<int>
                {
                      0,
                      1,
                      2,
                      3
                }
            },
            {
                1, new List<int>()
            },
            {
                2, new List<int>
                {
                      0,
                      1,
                      2,
                      3
                }
            }
        };

        /// <summary>
        /// Maps a criteria id to the OperationList keys offered for it, in the order
        /// GetOperationsByCriteriaID returns them. For example, id 1 lists 10, 11, 4 and 5, and so
        /// yields Contains, Does not contain, Is blank and Is not blank. Keys 0 to 3 line up with
        /// the CriteriaList keys. Every value listed here must be an OperationList key, or the
        /// lookup throws.
        /// </summary>
        private static Dictionary<int, List<int>> CustomCriteriaList = new Dictionary<int, List<int>>
        {
            {
                0, new List<int>
                {
                    0,
                    1,
                    2,
                    3,
                    4,
                    5,
                    6,
                    7
                }
            },
            {
                1, new List<int>
                {
                    10,
                    11,
                    4,
                    5
                }
            },
            {
                2, new List<int>
                {
                    8,
                    9
                }
            },
            {
                3, new List<int>
                {
                    12,
                    13
                }
            },
            {
                10, new List<int>
                {
                    0,
                    1,
                    2,
                    3,
                    4,
                    5
                }
            },
            {
                11, new List<int>
                {
                    10,
                    11
                }
            },
            {
                12, new List<int>
                {
                    8,
                    9,
                    10,
                    11
                }
            },
            {
                13, new List<int>
                {
                    14,
                    15,
                    16,
                    17
                }
            },
            {
                14, new List<int>
                {
                    18,
                    19
                }
            },
            {
                15, new List<int>
                {
                    20,
                    21
                }
            },
            {
                16, new List<int>
                {
                    22,
                    23
                }
            }
        };

        /// <summary>
        /// Ordered value list shared by operation keys 12 and 13. Both entries point at this one
        /// list instance.
        /// </summary>
        private static readonly IReadOnlyList<Sex> Sexes = new List<Sex> { Sex.Unknown, Sex.Male, Sex.Female };

        /// <summary>
        /// Value list shared by operation keys 18 and 19. Unknown and Private appear both here and
        /// in UnioinRelationshipNatures.
        /// </summary>
        private static readonly IReadOnlyList<RelationshipNature> ChildRelationshipNatures = new List<RelationshipNature>
        {
            RelationshipNature.Natural, RelationshipNature.Adopted, RelationshipNature.Step,
            RelationshipNature.Foster, RelationshipNature.Related, RelationshipNature.Guardian,
            RelationshipNature.Sealed, RelationshipNature.Unknown, RelationshipNature.Private
        };

        /// <summary>
        /// Value list shared by operation keys 22 and 23. It overlaps ChildRelationshipNatures only
        /// in Unknown and Private.
        /// </summary>
        private static readonly IReadOnlyList<RelationshipNature> UnioinRelationshipNatures = new List<RelationshipNature>
        {
            RelationshipNature.Spouse, RelationshipNature.Partner, RelationshipNature.Friend,
            RelationshipNature.Single, RelationshipNature.Other, RelationshipNature.Unknown, RelationshipNature.Private
        };

        /// <summary>
        /// Value list shared by operation keys 20 and 21, which receive these statuses in the order
        /// written here.
        /// </summary>
        private static IReadOnlyList<RelationshipStatus> RelationshipStatuses =
            new List<RelationshipStatus>
            {
                RelationshipStatus.Current, RelationshipStatus.Divorced, RelationshipStatus.Divorcing, RelationshipStatus.Former,
                RelationshipStatus.Unknown, RelationshipStatus.Separated
            };

        /// <summary>
        /// Holds the criteria part models under keys 0 to 3. CustomFilterList refers to these keys,
        /// and GetFilterPartModel indexes them by number, so changing a key means updating both
        /// places. Removing an entry makes GetFilterPartModel throw KeyNotFoundException for its
        /// fact type.
        /// </summary>
        private static Dictionary<int, FactTypePartModel> CriteriaList = new Dictionary<int, FactTypePartModel>()
        {
            {
                0,
                new FactTypePartModel(FilterFactTypeInfo.Date, 0,true,
                    false, "Date",0)
            },
            {
                1,
                new FactTypePartModel(FilterFactTypeInfo.Place, 1, true,
                    true, "Place",1)
            },
            {
                2,
                new FactTypePartModel(FilterFactTypeInfo.Description, 2, true,
                    true, "Description",1)
            },
            {
                3,
                new FactTypePartModel(FilterFactTypeInfo.AnyData, 3, false,
                    false, "Any Data",2)
            }
        };

        /// <summary>
        /// Holds each comparison operation under the ids that CustomCriteriaList lists. A key picks
        /// a variant, not just a comparison. Filter_Equal appears under keys 0, 12, 14, 18, 20 and
        /// 22, each with different Options. Filter_Contains under key 6 keeps DateItem, while key
        /// 10 drops it. Entries built as FilterCriteriaModel&lt;T&gt; also carry a GenericPredfList
        /// of fixed values; the plain entries carry none.
        /// </summary>
        private static Dictionary<int, IFilterCriteria> OperationList = new Dictionary<int, IFilterCriteria>()
        {
            {
                0,
                new FilterCriteriaModel(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary | Enums.EnableOptions.DateItem
                }
            },
            {
                1,
                new FilterCriteriaModel(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary | Enums.EnableOptions.DateItem
                }
            },
            {
                2,
                new FilterCriteriaModel(FilterCriteria.Filter_Before)
                {
                    Name = "Is before",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary | Enums.EnableOptions.DateItem
                }
            },
            {
                3,
                new FilterCriteriaModel(FilterCriteria.Filter_After)
                {
                    Name = "Is after",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary | Enums.EnableOptions.DateItem
                }
            },
            {
                4,
                new FilterCriteriaModel(FilterCriteria.Filter_Blank)
                {
                    Name = "Is blank",
                    Options = Enums.EnableOptions.Empty
                }
            },
            {
                5,
                new FilterCriteriaModel(FilterCriteria.Filter_NotBlank)
                {
                    Name = "Is not blank",
                    Options = Enums.EnableOptions.Empty
                }
            },
            {
                6,
                new FilterCriteriaModel(FilterCriteria.Filter_Contains)
                {
                    Name = "Contains",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary| Enums.EnableOptions.DateItem
                }
            },
            {
                7,
                new FilterCriteriaModel(FilterCriteria.Filter_NotContains)
                {
                    Name = "Does not contain",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary | Enums.EnableOptions.DateItem
                }
            },
            {
                8,
                new FilterCriteriaModel(FilterCriteria.Filter_Exists)
                {
                    Name = "Exists",
                    Options = Enums.EnableOptions.Empty
                }
            },
            {
                9,
                new FilterCriteriaModel(FilterCriteria.Filter_NotExists)
                {
                    Name = "Does Not Exists",
                    Options = Enums.EnableOptions.Empty
                }
            },
            {
                10,
                new FilterCriteriaModel(FilterCriteria.Filter_Contains)
                {
                    Name = "Contains",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary
                }
            },
            {
                11,
                new FilterCriteriaModel(FilterCriteria.Filter_NotContains)
                {
                    Name = "Does not contain",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.Binary
                }
            },
            {
                12,
                new FilterCriteriaModel<Sex>(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.Binary| Enums.EnableOptions.ValueItem,
                    GenericPredfList = Sexes
                }
            },
            {
                13,
                new FilterCriteriaModel<Sex>(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.Binary | Enums.EnableOptions.ValueItem,
                    GenericPredfList = Sexes
                }
            },
            {
                14,
                new FilterCriteriaModel(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.NumberItem
                }
            },
            {
                15,
                new FilterCriteriaModel(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.NumberItem
                }
            },
            {
                16,
                new FilterCriteriaModel(FilterCriteria.Filter_Less_Than)
                {
                    Name = "Less than",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.NumberItem
                }
            },
            {
                17,
                new FilterCriteriaModel(FilterCriteria.Filter_Greater_Than)
                {
                    Name = "Greater than",
                    Options = Enums.EnableOptions.Text | Enums.EnableOptions.NumberItem
                }
            },
            {
                18,
                new FilterCriteriaModel<RelationshipNature>(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = ChildRelationshipNatures
                }
            },
            {
                19,
                new FilterCriteriaModel<RelationshipNature>(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = ChildRelationshipNatures
                }
            },
            {
                20,
                new FilterCriteriaModel<RelationshipStatus>(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = RelationshipStatuses

                }
            },
            {
                21,
                new FilterCriteriaModel<RelationshipStatus>(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = RelationshipStatuses
                }
            },
            {
                22,
                new FilterCriteriaModel<RelationshipNature>(FilterCriteria.Filter_Equal)
                {
                    Name = "Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = UnioinRelationshipNatures
                }
            },
            {
                23,
                new FilterCriteriaModel<RelationshipNature>(FilterCriteria.Filter_NotEqual)
                {
                    Name = "Does not Equal",
                    Options = Enums.EnableOptions.Combobox | Enums.EnableOptions.ValueItem,
                    GenericPredfList = UnioinRelationshipNatures
                }
            }
        };


        /// <summary>
        /// Returns the operations for a criteria id, in CustomCriteriaList order. Tracing id 2: its
        /// list is 8 and 9, which resolve to Exists and Does Not Exists.
        /// </summary>
        public static IList<IFilterCriteria> GetOperationsByCriteriaID(int id)
        {
            var list = new List<IFilterCriteria>();
            // This check runs before any lookup, so any negative id returns an empty list and
            // never throws.
            if (id < 0)
            {
                return list;
            }
            if (!CustomCriteriaList.TryGetValue(id, out var filterList))
            {
                // An unlisted non-negative id, such as 4, throws instead of returning an empty
                // list, unlike a negative id.
                throw new IndexOutOfRangeException();
            }
            foreach (var identifier in filterList)
            {
                if (!OperationList.TryGetValue(identifier, out var filterCriteria))
                {
                    // A listed id with no OperationList entry also throws and discards the items
                    // gathered so far, so no partial list is ever returned.
                    throw new IndexOutOfRangeException();
                }

                list.Add(filterCriteria);
            }
            return list;
        }

        /// <summary>
        /// Returns the criteria part models for a filter id, in CustomFilterList order. For id 0
        /// these are the entries keyed 0, 1, 2 and 3: Date, Place, Description and Any Data. There
        /// is no negative-id guard here, so -1 throws like any other unlisted id.
        /// </summary>
        public static IList<IFactTypePartModel> GetCriteriaByFilterID(int id)
        {
            var list = new List<IFactTypePartModel>();
            if (!CustomFilterList.TryGetValue(id, out var filterList))
            {
                throw new IndexOutOfRangeException();
            }
            foreach (var identifier in filterList)
            {

                if (!CriteriaList.TryGetValue(identifier, out var filterCriteria))
                {
                    // A dangling criteria id throws, and the items collected before it are
                    // discarded.
                    throw new IndexOutOfRangeException();
                }
                list.Add(filterCriteria);
            }
            return list;
        }

        /// <summary>
        /// Maps a fact type to the CriteriaList entry stored for it, using the same keys
        /// CustomFilterList uses. Only Date, Place, Description and AnyData are handled; any other
        /// value throws NotImplementedException.
        /// </summary>
        public static FactTypePartModel GetFilterPartModel(FilterFactTypeInfo factTypeInfo)
        {
            switch (factTypeInfo)
            {
                case FilterFactTypeInfo.Date:
                    return CriteriaList[0];
                case FilterFactTypeInfo.Place:
                    return CriteriaList[1];
                case FilterFactTypeInfo.Description:
                    return CriteriaList[2];
                case FilterFactTypeInfo.AnyData:
                    return CriteriaList[3];
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
