using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data.NextDB.Managers;
using FTM.Data.NextDB.Managers.Extended.Data;
using FTM.Data.NextDB.Sort;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    /// <summary>What Apply does around the rows of one load: before (many rows) and after them, in its transaction.</summary>
    public interface IAdditionalApplyingProcessor
    {
        Task OnPreApply();
        void OnPostApply();
    }

    /// <summary>The couples shown: their IDs in order, known from the load, and the saving of a changed couple.</summary>
    public class CoupleAdditionalApplyingProcessor : IAdditionalApplyingProcessor
    {
        private readonly IList<int> _orderedIds;

        public CoupleAdditionalApplyingProcessor(IList<int> orderedIds)
        {
            _orderedIds = orderedIds;
        }

        public int? GetObjectIdByIndexFast(int index) => index >= 0 && index < _orderedIds.Count ? _orderedIds[index] : (int?)null;

        public Task OnPreApply() => Task.CompletedTask;

        public void OnPostApply()
        {
        }

        public void SaveChanges(IDbRelationship relationship) => relationship.Save();
    }

    /// <summary>
    /// The parent-child ties shown: their IDs in order; before a large Apply the child rows and
    /// parents of every row are read at once, and forgotten after it.
    /// </summary>
    public class ParentChildAdditionalApplyingProcessor : IAdditionalApplyingProcessor
    {
        private readonly IList<int> _orderedIds;
        private readonly ICustomSelectionSortedList<ChildParentRelationshipInfo> _items;
        private ChildParentRelationshipInfo[] _rows;

        public ParentChildAdditionalApplyingProcessor(IList<int> orderedIds, ICustomSelectionSortedList<ChildParentRelationshipInfo> items)
        {
            _orderedIds = orderedIds;
            _items = items;
        }

        public int? GetObjectIdByIndexFast(int index) => index >= 0 && index < _orderedIds.Count ? _orderedIds[index] : (int?)null;

        /// <summary>The child row of the tie; null until OnPreApply has read them.</summary>
        public int? GetChildRelIdByIndexFast(int index) => (int?)_rows?[index].ChildRelId;

        /// <summary>Which parent of the couple the tie is to (1 or 2); null until OnPreApply has read them.</summary>
        public int? GetChildNatureByIndexFast(int index) => _rows?[index].NatureId;

        public Task OnPreApply() => Task.Run(() => _rows = Enumerable.Range(0, _items.Count).Select(i => _items[i]).ToArray());

        public void OnPostApply() => _rows = null;

        public void SaveChanges(IDbChildRelationship relationship) => relationship.Save();
    }
}
