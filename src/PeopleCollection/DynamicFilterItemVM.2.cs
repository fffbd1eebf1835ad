/*
 * Holds one item of a dynamic people filter as a view model: its JSON definition, SQL text,
 * include/exclude flag, operation, parent and order, all kept in the base class's property store.
 * The constructor parses the JSON string once into a dynamic object. Its Type field then selects,
 * through ParseToSequenceNodes, a parser that turns the definition into a short list of text nodes
 * for display. Those nodes are built lazily and cached until Json, OperationId or IsInclude
 * changes. Save writes the item back through the data service, inserting it when it has no
 * positive id and updating it otherwise.
 */
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.People.Collection;
using FTM.UI.Common.PeopleFilterDialogWPF.DynamicFilterExpressionNodes;
using FTM.UI.Common.Properties;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using FTM.Shared.ViewModels;
using FTM.Shared;

namespace FTM.UI.Common.PeopleCollection
{
    public class DynamicFilterItemVM : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Shared with clones and used both to look up people, fact types and counts while building
        /// nodes and to persist the item in Save.
        /// </summary>
        protected readonly IDataService _dataService;
        /// <summary>
        /// Used only for old-version filter items: it stands in for ItemId when counting people,
        /// and it is passed to the old-version insert. The copy constructor does not copy it.
        /// </summary>
        private int _oldItemId = -1;

        /// <summary>
        /// Reads -1 when no value is stored. Save treats any value of zero or below as not yet
        /// persisted and replaces it with the id the data service returns.
        /// </summary>
        public int ItemId
        {
            get => Get<int?>(nameof(ItemId)) ?? -1;
            private set => Set(value, nameof(ItemId));
        }

        /// <summary>
        /// Holds the parsed filter definition, a Newtonsoft object for JSON objects, read through
        /// dynamic member access such as Json.Type, Json.PersonID and Json.Conditions. Assigning it
        /// marks the cached expression nodes stale.
        /// </summary>
        public dynamic Json
        {
            get => Get<object>(nameof(Json));
            set
            {
                Set(value, nameof(Json));
                InvalidateExpressionNodes();
            }
        }

        /// <summary>
        /// Stored and passed to the data service as is. It takes no part in building the display
        /// nodes.
        /// </summary>
        public dynamic Sql
        {
            get => Get<object>(nameof(Sql));
            set => Set(value, nameof(Sql));
        }

        /// <summary>
        /// The json argument must be valid JSON, or DeserializeObject throws before any other field
        /// is set. Json is assigned after ItemId, but nodes are built only when ExpressionNodes is
        /// first read, so the final id and old id are in place by then.
        /// </summary>
        public DynamicFilterItemVM(IDataService dataService, int itemId, string json, string sql,
            int operationId, int includeId, bool isInclude, int parent, TableIDMask invalidatingTables, int oldItemID = -1)
        {
            _dataService = dataService;

            ItemId = itemId;
            Json = JsonConvert.DeserializeObject(json);
            Sql = sql;
            OperationId = operationId;
            IncludeId = includeId;
            IsInclude = isInclude;
            InvalidatingTables = invalidatingTables;
            Parent = parent;
            _oldItemId = oldItemID;
        }

        /// <summary>
        /// Copies the definition, SQL, flags and parent. ItemId, OrderNum and the old item id are
        /// not copied. Json is assigned by reference, so the clone and the source share the same
        /// parsed object.
        /// </summary>
        public DynamicFilterItemVM(DynamicFilterItemVM src)
        {
            _dataService = src._dataService;
            Json = src.Json;
            Sql = src.Sql;
            InvalidatingTables = src.InvalidatingTables;
            OperationId = src.OperationId;
            IncludeId = src.IncludeId;
            IsInclude = src.IsInclude;
            Parent = src.Parent;
        }

        public TableIDMask InvalidatingTables
        {
            // A null store entry reads as the enum's default value.
            get => Get<TableIDMask?>(nameof(InvalidatingTables)) ?? default(TableIDMask);
            set => Set(value, nameof(InvalidatingTables));
        }

        /// <summary>
        /// Changing it marks the nodes stale, though none of the parsers read it.
        /// </summary>
        public int OperationId
        {
            get => Get<int>(nameof(OperationId));
            set
            {
                Set(value, nameof(OperationId));
                InvalidateExpressionNodes();
            }
        }

        public int IncludeId
        {
            get => Get<int?>(nameof(IncludeId)) ?? -1;
            set => Set(value, nameof(IncludeId));
        }

        /// <summary>
        /// Drives the include/exclude wording of the first node, so changing it marks the nodes
        /// stale. Save stores it as 1 or 0.
        /// </summary>
        public bool IsInclude
        {
            get => Get<bool>(nameof(IsInclude));
            set
            {
                Set(value, nameof(IsInclude));
                InvalidateExpressionNodes();
            }
        }

        public int Parent
        {
            get => Get<int?>(nameof(Parent)) ?? -1;
            set => Set(value, nameof(Parent));
        }

        public int OrderNum
        {
            get => Get<int?>(nameof(OrderNum)) ?? -1;
            set => Set(value, nameof(OrderNum));
        }

        #region IClonable

        /// <summary>
        /// The explicit interface method forwards to the typed Clone, so subclasses that override
        /// Clone are honoured through ICloneable too.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public virtual DynamicFilterItemVM Clone()
        {
            return new DynamicFilterItemVM(this);
        }

        #endregion

        #region Expression Nodes

        /// <summary>
        /// A missing Json or missing Type yields -1 and returns false. A non-negative Type outside
        /// the cases CanEdit knows makes CanEdit throw ArgumentOutOfRangeException through this
        /// getter.
        /// </summary>
        public bool IsCanExecuteEditFilter
        {
            get
            {
                var filterID = (int)(Json?.Type ?? -1);
                return filterID >= 0 && CanEdit((FilterType)filterID);
            }
        }

        /// <summary>
        /// Only sets the flag and raises the change notification. The rebuild waits until
        /// ExpressionNodes is next read, so several setter calls in a row cost one parse.
        /// </summary>
        private void InvalidateExpressionNodes()
        {
            _isInvalidExpressionNodes = true;
            RaisePropertyChanged(nameof(ExpressionNodes));
        }

        /// <summary>
        /// Starts true so the first read of ExpressionNodes builds the nodes.
        /// </summary>
        private bool _isInvalidExpressionNodes = true;

        /// <summary>
        /// One collection instance lives for the whole object and is cleared and refilled in place,
        /// so anyone holding the returned reference sees the refreshed contents.
        /// </summary>
        private readonly ObservableCollectionEx<ExpressionNode> _expressionNodes = new ObservableCollectionEx<ExpressionNode>();

        public IEnumerable<ExpressionNode> ExpressionNodes
        {
            get
            {
                // Only the Json, OperationId and IsInclude setters set the flag again. Changing
                // ItemId alone leaves the cached nodes as they are.
                if (_isInvalidExpressionNodes)
                {
                    _expressionNodes.Clear();

                    var nodes = ParseToSequenceNodes(_dataService, Json, IsInclude, ItemId, _oldItemId);

                    // A null result, which comes from an unparsable definition or an unhandled
                    // type, leaves the collection empty rather than failing the getter.
                    if (nodes != null)
                        foreach (var node in nodes)
                            _expressionNodes.Add(node);

                    _isInvalidExpressionNodes = false;
                }

                return _expressionNodes;
            }
        }

        #endregion

        /// <summary>
        /// Splits every handled filter type into editable and not editable. Person, all-persons,
        /// descendant and old-version items return false. Any other value throws, so new filter
        /// types must be added to one of the two groups.
        /// </summary>
        public static bool CanEdit(FilterType filterType)
        {
            switch (filterType)
            {
                case FilterType.ManyPerson_Ancestor:
                case FilterType.ManyPersons_IsFamily:
                case FilterType.AllFields:
                case FilterType.FactType:
                case FilterType.AllDates:
                case FilterType.AllDescriptions:
                case FilterType.AllPlaces:
                case FilterType.AllReasons:
                case FilterType.AllNotes:
                case FilterType.AllMedia:
                case FilterType.MediaInfo:
                case FilterType.MediaNote:
                case FilterType.SourceInfo:
                case FilterType.SourceNote:
                case FilterType.ManyPersons_SpouseCount:
                case FilterType.ChildRelNature:
                case FilterType.Family_Status:
                case FilterType.UnionRelNature:
                case FilterType.StickyNotes:
                    return true;

                case FilterType.Person:
                case FilterType.AllPersons:
                case FilterType.Person_Ancestor_AncestorCriteria_Match:
                case FilterType.ManyPersonsOldVersion:
                    return false;

                default: throw new ArgumentOutOfRangeException(nameof(filterType));
            }
        }

        #region helpers

        #region Parsers of Nodes

        /// <summary>
        /// Casts the dynamic Type field to int and then to FilterType to choose a parser. Any
        /// exception, such as a null json or a missing Type, and any type with no case both give
        /// null. Most parsers also catch their own errors and return null.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseToSequenceNodes(IDataService dataService, dynamic json, bool isInclude, int itemID, int oldItemId)
        {
            try
            {
                switch ((FilterType)(int)json.Type)
                {
                    case FilterType.ManyPersonsOldVersion:
                        return ParseManyPersonsOldVersionFilter(dataService, json, isInclude, itemID, oldItemId);

                    case FilterType.AllPersons:
                        return ParseIncludeAll(dataService, json, isInclude);

                    case FilterType.Person:
                        return ParseInclude(dataService, json, isInclude);

                    case FilterType.ManyPerson_Ancestor:
                        return ParseAncestors(dataService, json, isInclude);

                    case FilterType.Person_Ancestor_AncestorCriteria_Match:
                        return ParseDescendants(dataService, json, isInclude);

                    case FilterType.ManyPersons_IsFamily:
                        return ParseVitalFilter(dataService, json, isInclude);

                    case FilterType.AllFields:
                        return ParseAllFilter(dataService, json, isInclude);

                    case FilterType.FactType:
                    case FilterType.AllDates:
                    case FilterType.AllDescriptions:
                    case FilterType.AllPlaces:
                    case FilterType.AllReasons:
                    case FilterType.AllNotes:
                    case FilterType.AllMedia:
                    case FilterType.MediaInfo:
                    case FilterType.MediaNote:
                    case FilterType.SourceInfo:
                    case FilterType.SourceNote:
                    case FilterType.ManyPersons_SpouseCount:
                    case FilterType.ChildRelNature:
                    case FilterType.Family_Status:
                    case FilterType.UnionRelNature:
                    case FilterType.StickyNotes:
                        return ParseOtherFilter(dataService, json, isInclude);
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Person lookup uses the dynamic PersonID. If the person no longer exists, the second node
        /// shows the deleted text in parentheses instead of a name. A missing PersonID throws on
        /// the cast and the method returns null.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseInclude(IDataService dataService, dynamic json, bool isInclude)
        {
            try
            {
                var person = dataService.People.Get((int)json.PersonID);
                var include = new StringValueExpressionNode(isInclude
                    ? GlobalStrings.IncludePerson
                    : GlobalStrings.ExcludePerson);
                var personNode = new StringValueExpressionNode(person != null
                    ? person.Name.ToString()
                    : $"({GlobalStrings.Deleted})");

                return new[] { include, personNode };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Needs nothing from json. It always returns two nodes, the include or exclude word and
        /// the all-persons label.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseIncludeAll(IDataService dataService, dynamic json, bool isInclude)
        {
            try
            {
                var include = new StringValueExpressionNode(isInclude
                    ? GlobalStrings.Include
                    : GlobalStrings.Exclude);
                var personNode = new StringValueExpressionNode(GlobalStrings.AllPersons);

                return new[] { include, personNode };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Counts people for the stored item id when it is positive and falls back to the old item
        /// id otherwise. For example, itemID 0 and oldItemId 17 counts list 17. The template
        /// receives the JSON Name, or the undefined text when Name is null, followed by that count.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseManyPersonsOldVersionFilter(IDataService dataService, dynamic json, bool isInclude, int itemID, int oldItemId)
        {
            try
            {
                var include = new StringValueExpressionNode(isInclude ? GlobalStrings.InDFilter : GlobalStrings.OutDFilter);
                var filterItemCount = dataService.GetPersonsCountInFilterItemList(itemID > 0 ? itemID : oldItemId);
                var filterNode = new
                    StringValueExpressionNode(
                    string.Format(
                        GlobalStrings.OldFilterItemTemplate,
                        json.Name ?? GlobalStrings.OldFilterItemUndefinedText,
                        filterItemCount
                    ));

                return new[] { include, filterNode };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Ignores isInclude: the first node is always the ancestors label. A missing person shows
        /// the deleted-person resource name.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseAncestors(IDataService dataService, dynamic json, bool isInclude)
        {
            try
            {
                var pID = (int)json.PersonID;
                var person = dataService.People.Get(pID);
                var include = new StringValueExpressionNode(GlobalStrings.AncestorsOf);
                var personNode = new StringValueExpressionNode(person?.Name.ToString() ?? Resources.DeletedPersonName);

                return new[] { include, personNode };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as ParseAncestors but with the descendants label. The include flag is
        /// likewise not used.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseDescendants(IDataService dataService, dynamic json, bool isInclude)
        {
            try
            {
                var pID = (int)json.PersonID;
                var person = dataService.People.Get(pID);
                var include = new StringValueExpressionNode(GlobalStrings.DescendantsOf);
                var personNode = new StringValueExpressionNode(person?.Name.ToString() ?? Resources.DeletedPersonName);

                return new[] { include, personNode };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Family filters share the field layout of all-fields filters, so they are rendered the
        /// same way.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseVitalFilter(IDataService dataService, dynamic json, bool isInclude)
        {
            return ParseAllFilter(dataService, json, isInclude);
        }

        /// <summary>
        /// The outer try covers reading FactType and looking it up. If either fails, the whole
        /// result is null. After that, each later node sits in its own try, so a missing or bad
        /// piece is dropped and the rest still show.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseAllFilter(IDataService dataService, dynamic json, bool isInclude)
        {
            try
            {
                var factTypeID = (int)json.FactType;
                var factType = dataService.FactTypes.Get((FactTypeID)factTypeID);

                var nodes = new List<ExpressionNode>();

                var incLab = new StringValueExpressionNode(isInclude ? GlobalStrings.InDFilter : GlobalStrings.OutDFilter);
                nodes.Add(incLab);

                // If the lookup returned null, reading Label throws and the fact type node is left
                // out. The trailing space keeps adjacent nodes apart when they are shown in a row.
                try
                {
                    var factTypeNode = new StringValueExpressionNode(factType.Label + " ");
                    nodes.Add(factTypeNode);
                }
                catch
                {
                    // ignored
                }

                try
                {
                    // Conditions is cast to FilterCriteria, turned into its localized text and
                    // lower-cased, with a trailing space. For example, a definition without
                    // Conditions yields three nodes: include word, fact label and value.
                    var operation = new StringValueExpressionNode(FilterCriteriaToStringConverterExtensions.ToLocString((FilterCriteria)json.Conditions).ToLower() + " ");
                    nodes.Add(operation);
                }
                catch
                {
                    // ignored
                }

                try
                {
                    // Value is read as text through ToString, so numbers and other JSON values
                    // show in their string form. A missing Value throws and is skipped.
                    var expression = new StringValueExpressionNode((string)json.Value.ToString());
                    nodes.Add(expression);
                }
                catch
                {
                    // ignored
                }

                return nodes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a filter type to the label shown in the second node of ParseOtherFilter. Types
        /// handled by other parsers, and unknown values, get an empty label rather than an
        /// exception.
        /// </summary>
        private static string GetFilterName(FilterType filterType)
        {
            switch (filterType)
            {
                case FilterType.Person:
                    return "";

                case FilterType.AllPersons:
                    return "";

                case FilterType.ManyPerson_Ancestor:
                    return "";

                case FilterType.Person_Ancestor_AncestorCriteria_Match:
                    return "";

                case FilterType.ManyPersons_IsFamily:
                    return "";

                case FilterType.AllFields:
                    return GlobalStrings.PeopleFilter_OtherList_AllFields;

                case FilterType.FactType:
                    return GlobalStrings.PeopleFilter_OtherList_AnyFact;

                case FilterType.AllDates:
                    return GlobalStrings.PeopleFilter_OtherList_AllDates;

                case FilterType.AllDescriptions:
                    return GlobalStrings.PeopleFilter_OtherList_AllDesc;

                case FilterType.AllPlaces:
                    return GlobalStrings.PeopleFilter_OtherList_AllPlaces;

                case FilterType.AllReasons:
                    return GlobalStrings.PeopleFilter_OtherList_AllDesc;

                case FilterType.AllNotes:
                    return GlobalStrings.PeopleFilter_OtherList_AllNote;

                case FilterType.AllMedia:
                    return GlobalStrings.PeopleFilter_OtherList_Media;

                case FilterType.MediaInfo:
                    return GlobalStrings.PeopleFilter_OtherList_MediaInfo;

                case FilterType.MediaNote:
                    return GlobalStrings.PeopleFilter_OtherList_MediaNote;

                case FilterType.SourceInfo:
                    return GlobalStrings.PeopleFilter_OtherList_SourceInfo;

                case FilterType.SourceNote:
                    return GlobalStrings.PeopleFilter_OtherList_SourceNote;

                case FilterType.ManyPersons_SpouseCount:
                    return GlobalStrings.PeopleFilter_OtherList_SpouseCount;

                case FilterType.ChildRelNature:
                    return GlobalStrings.PeopleFilter_OtherList_ChildRelNature;

                case FilterType.Family_Status:
                    return GlobalStrings.PeopleFilter_OtherList_RelStatus;

                case FilterType.UnionRelNature:
                    return GlobalStrings.PeopleFilter_OtherList_UnionRelNature;

                case FilterType.StickyNotes:
                    return GlobalStrings.StickyNotes;

                case FilterType.ManyPersonsOldVersion:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Unlike ParseAllFilter, this has no outer try and never returns null. The include or
        /// exclude word is always added first, and the type label, condition and value follow only
        /// when each can be read.
        /// </summary>
        private static IEnumerable<ExpressionNode> ParseOtherFilter(IDataService dataService, dynamic json, bool isInclude)
        {
            var nodes = new List<ExpressionNode>();

            var incLab = new StringValueExpressionNode(isInclude ? GlobalStrings.InDFilter : GlobalStrings.OutDFilter);
            nodes.Add(incLab);


            try
            {
                // Type is read again from json here because only the definition is passed in. The
                // label is followed by a space like the other middle nodes.
                var expressionType = new StringValueExpressionNode(GetFilterName((FilterType)(int)json.Type) + " ");
                nodes.Add(expressionType);
            }
            catch
            {
                // ignored
            }

            try
            {
                var operation = new StringValueExpressionNode(FilterCriteriaToStringConverterExtensions.ToLocString((FilterCriteria)json.Conditions).ToLower() + " ");
                nodes.Add(operation);
            }
            catch
            {
                // ignored
            }

            try
            {
                var expression = new StringValueExpressionNode((string)(json.Value).ToString());
                nodes.Add(expression);
            }
            catch
            {
                // ignored
            }

            return nodes;
        }
        #endregion

        #endregion

        #region IPeopleFilterItem

        public void OnRemoved()
        {
        }

        public virtual void Save(int filterId)
        {
            // Read before anything else. A Json without a usable Type throws here and nothing is
            // saved.
            var filterType = (FilterType)(int)Json.Type;

            // Zero or below means the item has no stored row yet. The id returned by the add call
            // is kept, so a second Save on the same object updates that row instead of inserting
            // again.
            if (ItemId <= 0)
            {
                if (filterType == FilterType.ManyPersonsOldVersion)
                {
                    // Old-version items go through their own insert, which also takes the old item
                    // id and the order number. The JSON is serialized back from the dynamic
                    // object, mirroring the parse in the constructor.
                    ItemId = _dataService.AddOldVersionDynamicFilterItem(
                        filterId,
                        _oldItemId,
                        JsonConvert.SerializeObject(Json),
                        Sql,
                        OperationId,
                        IncludeId,
                        IsInclude ? 1 : 0,
                        OrderNum,
                        Parent
                    );
                }
                else
                {
                    // The regular insert takes the invalidating tables as a long instead of the
                    // order number.
                    ItemId = _dataService.AddDynamicFilterItem(
                        filterId,
                        JsonConvert.SerializeObject(Json),
                        Sql,
                        OperationId,
                        IncludeId,
                        IsInclude ? 1 : 0,
                        (long)InvalidatingTables,
                        Parent
                    );
                }
            }
            else
            {
                // Updates the existing row by ItemId with every field, including order and
                // invalidating tables, whatever the filter type.
                _dataService.UpdateDynamicFilterItem(
                    ItemId,
                    filterId,
                    JsonConvert.SerializeObject(Json),
                    Sql,
                    OperationId,
                    IncludeId,
                    IsInclude ? 1 : 0,
                    OrderNum,
                    Parent,
                    (long)InvalidatingTables
                );
            }
        }

        #endregion
    }
}
