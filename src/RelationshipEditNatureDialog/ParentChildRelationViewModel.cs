/*
 * Presents one row of a sorted child-parent relationship list as a relation in the nature-editing
 * dialog, with every value read through the row index. An optional additional processor can supply
 * ids and natures by index, and when present it takes the save in place of the record.
 * ApplyNewNature writes the chosen nature into one of the two nature slots of the child
 * relationship record. Status is always null, and ApplyNewStatus and ResetCachedValue do nothing.
 */
using FTM.Data.DB;
using FTM.Data.NextDB.Managers;
using FTM.Data.NextDB.Managers.Extended.Data;
using FTM.Data.NextDB.Sort;

namespace FTM.UI.Common.RelationshipEditNatureDialog {
   internal class ParentChildRelationViewModel : RelationViewModel {
      private int                                       _index;
      private ICustomSelectionSortedList<ChildParentRelationshipInfo> _sortedList;
      private IDbChildRelationshipManager               _childRelMgr;
      private string                                    _nature;
      private ParentChildAdditionalApplyingProcessor    _additionalProcessor;

      private int? _id; // we'll probably get Id last; so make easily accessible even if gotten non-last

      public ParentChildRelationViewModel(
         int index, 
         ICustomSelectionSortedList<ChildParentRelationshipInfo> sortedList,
         IDbChildRelationshipManager childRelMgr,
         string nature,
         ParentChildAdditionalApplyingProcessor additionalProcessor = null) 
      {
         _index               = index;
         _sortedList          = sortedList;
         _childRelMgr         = childRelMgr;
         _nature              = nature;
         _additionalProcessor = additionalProcessor;
      }

      public override int Id {
         get {
            if ( !_id.HasValue ) {
               // The first read is cached. The processor's value is used unless the processor is
               // absent or returns null, in which case the sorted list lookup is used.
               _id = _additionalProcessor?.GetObjectIdByIndexFast(_index) ?? _sortedList.GetObjectIdByIndex(_index);
            }
            return _id.Value;
         }
      }

      public override int RelationshipId {
         get {
            // Returns 0 if the row is missing, the child relationship record is not found, or the
            // record has no Relationship.
            var relInfo = _sortedList[_index];
            if ( relInfo == null ) return 0;

            var cr = _childRelMgr.Get( (int)relInfo.ChildRelId );
            if ( cr == null ) return 0;

            return cr.Relationship?.ID ?? 0;
         }
      }

      public override bool IsChecked {
         get { return Get<bool>(); }
         set {
            // Selection feedback fires only on a real change, so assigning the current value again
            // raises nothing.
            if ( Set( value ) ) // returns true if changed
               SelectionFeedback?.OnItemSelected( this );
         }
      }

      public override string Person1 {
         get {
            string ret = Get<string>();
            // The row is read only while no name is stored. ret is passed by reference, so
            // whatever SetName leaves in it is returned.
            if ( ret == null ) {
               ret = _sortedList[_index].ParentFullNameReversed;
               SetName( ref ret );
            }
            return ret;
         }
      }
      public override string Person2 {
         get {
            string ret = Get<string>();
            if ( ret == null ) {
               ret = _sortedList[_index].ChildFullNameReversed;
               SetName( ref ret );
            }
            return ret;
         }
      }

      public override string Description {
         get { return _nature; }
      }

      public override void ApplyNewNature( int nature ) {      
         // -1 means the processor gave no value. The row is then read once, and info is reused for
         // the nature lookup below.
         int childRelId = _additionalProcessor?.GetChildRelIdByIndexFast( _index ) ?? -1;
         ChildParentRelationshipInfo info = null;
         if ( childRelId == -1 ) {
            info = _sortedList[_index];
            childRelId = (int)info.ChildRelId;
         }

         int childNature = _additionalProcessor?.GetChildNatureByIndexFast(_index) ?? -1;
         if (childNature == -1) {
            info = info ?? _sortedList[ _index ];
            childNature = info.NatureId;
         }

         var rel = _childRelMgr.Get( childRelId );
         // NatureId 1 writes Nature1, and any other value writes Nature2. For example, NatureId 2
         // sets Nature2.
         if ( childNature == 1 ) {
            rel.Nature1 = nature;
         } else {
            rel.Nature2 = nature;
         }

         if ( _additionalProcessor != null ) _additionalProcessor.SaveChanges( rel );
         else rel.Save();
      }
      public override void ApplyNewStatus( int status ) { }

      public override string Status {
         get { return null; }
      }

      public override void ResetCachedValue() { }
    }
}
