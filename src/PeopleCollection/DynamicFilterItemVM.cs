/*
 * Holds one dynamic people-filter condition as a view model. It keeps the condition's parsed JSON
 * definition, SQL, operation, include flag, parent and invalidating tables in ViewModelBase's
 * Get/Set property store. Its readable title is a sequence of expression nodes, built lazily from
 * the JSON by FilterItemTitleGenerator and rebuilt only after Json, OperationId or IsInclude
 * change. Save writes the item through IDataService. It inserts when ItemId is not positive and
 * keeps the returned id, and updates the existing row otherwise.
 */
using System;
using System.Collections.Generic;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Utils;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.DynamicFilterExpressionNodes;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;

namespace FTM.UI.Common.PeopleCollection
{
    public class DynamicFilterItemVM : ViewModelBase, ICloneable
    {
        protected readonly IDataService _dataService;
        /// <summary>
        /// Defaults to -1. It is passed to the title generator, and to
        /// AddOldVersionDynamicFilterItem when a MyMap item is inserted.
        /// </summary>
        private int _oldItemId = -1;
        /// <summary>
        /// Starts true so that the first read of ExpressionNodes builds the nodes.
        /// </summary>
        private bool _isInvalidExpressionNodes = true;

        /// <summary>
        /// One instance is reused across rebuilds: it is cleared and refilled, never replaced, so
        /// callers keeping the returned reference see the new nodes.
        /// </summary>
        private readonly ObservableCollectionEx<ExpressionNode> _expressionNodes = new ObservableCollectionEx<ExpressionNode>();

        public DynamicFilterItemVM(IDataService dataService, int itemId, string json, string sql, int operationId, int includeId, bool isInclude, int parent, TableIDMask invalidatingTables, int oldItemID = -1)
        {
            _dataService = dataService;
            ItemId = itemId;          
            // The JSON text is parsed into a dynamic object here. Save serializes it back to text,
            // and this assignment also marks the nodes stale.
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
        /// Copy constructor 
        /// </summary>
        /// <param name="src"></param>
        public DynamicFilterItemVM(DynamicFilterItemVM src)
        {
            // ItemId, OrderNum and the old item id are not copied here. Json is assigned by
            // reference, so the clone and the source share one parsed object until either is given
            // a new one.
            _dataService = src._dataService;
            Json = src.Json;
            Sql = src.Sql;
            InvalidatingTables = src.InvalidatingTables;
            OperationId = src.OperationId;
            IncludeId = src.IncludeId;
            IsInclude = src.IsInclude;
            Parent = src.Parent;
        }

        /// <summary>
        /// Reads as -1 when no value is stored. Only the constructor and an insert in Save set it.
        /// </summary>
        public int ItemId { get { return Get<int?>() ?? -1; } private set { Set(value); } }

        public dynamic Json 
        { 
            get { return Get<object>(); } 
            set
            {
                Set(value, "Json");
                // The title nodes come from Json, so a new definition must mark them stale.
                InvalidateExpressionNodes();
            }
        }
        public dynamic Sql { get { return Get<object>(); } set { Set(value, "Sql"); } }

        /// <summary>
        /// Reads as 0 when no value is stored. Save casts it to long for storage.
        /// </summary>
        public TableIDMask InvalidatingTables { get { return Get<TableIDMask?>() ?? 0; } set { Set(value); } }

        public int OperationId
        {
            get { return Get<int>(); }
            set
            {
                Set(value);
                InvalidateExpressionNodes();
            }
        }

        public int IncludeId { get { return Get<int?>() ?? -1; } set { Set(value); } }

        public bool IsInclude
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);   
                InvalidateExpressionNodes();
            } 
        }

        public int Parent { get { return Get<int?>() ?? -1; } set { Set(value); } }
        public int OrderNum { get { return Get<int?>() ?? -1; } set { Set(value); } }

        #region [PRIVATE METHODS]

        object ICloneable.Clone() => Clone();
        public virtual DynamicFilterItemVM Clone()
        {
            return new DynamicFilterItemVM(this);
        }

        /// <summary>
        /// Only marks the nodes stale. The rebuild happens on the next read of ExpressionNodes,
        /// which this change notification prompts bindings to do.
        /// </summary>
        private void InvalidateExpressionNodes()
        {
            _isInvalidExpressionNodes = true;
            RaisePropertyChanged("ExpressionNodes");
        }

        /// <summary>
        /// A null Json gives -1 and false. Otherwise Type is cast to FilterType and CanEdit
        /// decides, so an unlisted type throws instead of returning false.
        /// </summary>
        public bool IsCanExecuteEditFilter =>
            ((int)(Json?.Type ?? -1)) is int t && t >= 0 &&
            CanEdit((FilterType)t);

        public IEnumerable<ExpressionNode> ExpressionNodes
        {
            get
            {
                // Rebuilds only when stale. If the parser returns null, the collection is left
                // empty but is still marked valid.
                if (_isInvalidExpressionNodes)
                {
                    _expressionNodes.Clear();
                    var nodes = ParseToSequenceNodes(_dataService, Json, IsInclude, ItemId, _oldItemId);
                    if ((nodes != null))
                    {
                        foreach (var node in nodes)
                            _expressionNodes.Add(node);
                    }
                    _isInvalidExpressionNodes = false;
                }

                return _expressionNodes;
            }
        }

        /// <summary>
        /// Relation, RelationMultiple, Location and MyMap return false. Each other listed type
        /// returns true, and any value not listed throws ArgumentOutOfRangeException.
        /// </summary>
        public static bool CanEdit(FilterType filterType)
        {
            switch (filterType)
            {   
                case FilterType.Relation:
                case FilterType.RelationMultiple:
                case FilterType.Location:
                case FilterType.MyMap:
                    return false;

                case FilterType.SimpleStringFamily:
                case FilterType.SimpleStringPeople:
                case FilterType.FamilyId:
                case FilterType.Number:
                case FilterType.Sex:
                case FilterType.FromToNumber:
                case FilterType.FromToName:
                case FilterType.Occupation:
                case FilterType.Categories:
                case FilterType.FromToDate:
                case FilterType.Attachments:
                case FilterType.BirthdayDate:
                case FilterType.Diseases:
                case FilterType.MarriageTypes:
                case FilterType.PersonId:
                case FilterType.PeopleChanged:
                case FilterType.NumberGroup:
                case FilterType.Ethnicity:
                case FilterType.FromToFamilyId:
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("filterType");
            }
        }

        /// <summary>
        /// Handed to the title generator as its factory for turning a string into a
        /// StringValueExpressionNode.
        /// </summary>
        private static readonly Func<string, StringValueExpressionNode> StringValueExpressionNodeResultFactory = s => new StringValueExpressionNode(s);
        
        private static IEnumerable<ExpressionNode> ParseToSequenceNodes(IDataService dataService, dynamic json, bool isInclude, int itemID, int oldItemId)
        {
            return FilterItemTitleGenerator.GenerateTitlePartsSequence(dataService, json, isInclude, itemID, (int) oldItemId, StringValueExpressionNodeResultFactory);
        }
        #endregion

        #region [IDynamicFilterItemVM]
        public void OnRemoved()
        {
            
        }

        public virtual void Save(int filterId)
        {
            var filterType = (FilterType)(int)Json.Type;
            // A non-positive id, such as the default -1, means the item has not been stored yet.
            if (ItemId <= 0)
            {
                //insert
                if (filterType == FilterType.MyMap)
                {
                    // MyMap inserts pass the old item id and OrderNum but not InvalidatingTables.
                    // Other types pass InvalidatingTables and no OrderNum. IsInclude is stored as
                    // 1 or 0.
                    ItemId = _dataService.AddOldVersionDynamicFilterItem(
                        filterId, _oldItemId,
                        JsonConvert.SerializeObject(Json),
                        Sql,
                        OperationId, IncludeId, IsInclude ? 1 : 0, OrderNum, Parent);
                }
                else
                {
                    ItemId = _dataService.AddDynamicFilterItem(filterId,
                        JsonConvert.SerializeObject(Json),
                        Sql,
                        OperationId, IncludeId, IsInclude ? 1 : 0, (long)InvalidatingTables, Parent);
                }              
            }
            else
            {
                // Updates keep ItemId unchanged and send both OrderNum and InvalidatingTables.
                _dataService.UpdateDynamicFilterItem(ItemId,
                    filterId, JsonConvert.SerializeObject(Json),
                    Sql,
                    OperationId, IncludeId, IsInclude ? 1 : 0, OrderNum, Parent, (long)InvalidatingTables);

            }
        }

        #endregion
    }
}
