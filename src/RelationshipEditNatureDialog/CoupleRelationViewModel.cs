/*
 * A row of the couples list, read from the sorted list at its index. The ID comes from the
 * applying processor's ordered IDs when one is given, else from the sorted list, and is then kept
 * in _id. Partner names come from the sorted list when Get gives null and go through SetName.
 * Applying a new kind or state loads the relationship by that ID, sets the value and saves it.
 */
using FTM.Data.NextDB.Managers;
using FTM.Data.NextDB.Managers.Extended.Data;
using FTM.Data.NextDB.Sort;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    /// <summary>A row of the couples list: the two partners, the couple's kind and state.</summary>
    internal class CoupleRelationViewModel : RelationViewModel
    {
        private readonly int _index;
        private readonly ICustomSelectionSortedList<CoupleRelationshipInfo> _sortedList;
        private readonly IDbRelationshipManager _relMgr;
        private readonly string _nature;
        private readonly string _status;
        private readonly CoupleAdditionalApplyingProcessor _additionalProcessor;
        private int? _id;

        /// <summary>A null nature or status title shows the couple's own (the list is not filtered by it).</summary>
        public CoupleRelationViewModel(int index, ICustomSelectionSortedList<CoupleRelationshipInfo> sortedList, IDbRelationshipManager relMgr,
            IDbPersonManager personMgr, string nature, string status, CoupleAdditionalApplyingProcessor additionalProcessor = null)
        {
            _index = index;
            _sortedList = sortedList;
            _relMgr = relMgr;
            _nature = nature;
            _status = status;
            _additionalProcessor = additionalProcessor;
        }

        public override int Id
        {
            get
            {
                if (!_id.HasValue)
                {
                    // The ?? falls back to the sorted list when there is no processor, or when the
                    // index lies outside the processor's IDs, where GetObjectIdByIndexFast gives
                    // null (for example index 5 with 5 IDs).
                    _id = _additionalProcessor?.GetObjectIdByIndexFast(_index) ?? _sortedList.GetObjectIdByIndex(_index);
                }
                return _id.Value;
            }
        }

        /// <summary>
        /// A couple row's relationship is the couple itself, so both IDs are the same.
        /// </summary>
        public override int RelationshipId => Id;

        public override bool IsChecked
        {
            get { return Get<bool>(); }
            set
            {
                // SelectionFeedback is told only when Set returns true.
                if (Set(value))
                    SelectionFeedback?.OnItemSelected(this);
            }
        }

        public override string Person1
        {
            get
            {
                string ret = Get<string>();
                if (ret == null)
                {
                    ret = _sortedList[_index].Person1FullNameReversed;
                    SetName(ref ret);
                }
                return ret;
            }
        }

        public override string Person2
        {
            get
            {
                string ret = Get<string>();
                if (ret == null)
                {
                    ret = _sortedList[_index].Person2FullNameReversed;
                    SetName(ref ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// A null _nature means no fixed title: the row's stored Nature number is cast to
        /// RelationshipNature and formatted.
        /// </summary>
        public override string Description => _nature ?? RelationshipFormatInfo.Format((RelationshipNature)_sortedList[_index].Nature);

        public override string Status => _status ?? RelationshipFormatInfo.Format((RelationshipStatus)_sortedList[_index].Status);

        public override void ApplyNewNature(int nature)
        {
            // The relationship is read again by Id on each apply; the processor's SaveChanges also
            // ends in Save.
            var rel = _relMgr.Get(Id);
            rel.Nature = nature;
            if (_additionalProcessor != null) _additionalProcessor.SaveChanges(rel);
            else rel.Save();
        }

        public override void ApplyNewStatus(int status)
        {
            var rel = _relMgr.Get(Id);
            rel.Status = status;
            if (_additionalProcessor != null) _additionalProcessor.SaveChanges(rel);
            else rel.Save();
        }

        /// <summary>
        /// Nothing is cleared here, so the ID stays in _id.
        /// </summary>
        public override void ResetCachedValue()
        {
        }
    }
}
