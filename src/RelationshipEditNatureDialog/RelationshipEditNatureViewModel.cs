/*
 * Drives a dialog that lists couple or parent-child relationships filtered by nature (and, for
 * couples, by status), lets the user check rows and applies a new nature or status to the checked
 * rows. A type or status choice cancels any running load, reloads the list on a background task
 * through the extended relationship managers, and updates the check marks and apply lists only
 * after the load succeeds. _cancelTokenSrc, the current type and the current status are shared by
 * every load, sort and apply path. Couple statuses are stashed while a parent-child type is shown
 * and restored when a couple type returns. Row check changes come back through ISelectionFeedback
 * to keep the select-all box and the Apply command in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.XtraPrinting.Native;
using FTM.Data;
using FTM.Data.Commands.Relationship;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers.Extended;
using FTM.Data.NextDB.Sort;
using FTM.Shared;
using FTM.Shared.ViewModels;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    /// <summary>
    /// Owns the filter state, the loaded rows and the apply choices for the dialog; Dispose resumes
    /// database update operations if this instance suspended them.
    /// </summary>
    public class RelationshipEditNatureViewModel : ViewModelBase, ISelectionFeedback, IDisposable
    {
        private const RelationshipNature ParentNatureCouple = RelationshipNature.Couple;
        private const RelationshipNature ParentNatureParentChild = RelationshipNature.ParentChild;
        private const RelationshipNature RelationshipStatusUnknownWithAMarriageFact = RelationshipNature.RelationshipStatusUnknownWithAMarriageFact;
        private const RelationshipNature NoChangeNature = RelationshipNature.NoChange;
        private const RelationshipStatus RelationshipStatusOngoingWithDeathFact = RelationshipStatus.RelationshipStatusOngoingWithDeathFact;
        private const RelationshipStatus RelationshipStatusOngoingWithDivorceFact = RelationshipStatus.RelationshipStatusOngoingWithDivorceFact;
        private const RelationshipStatus NoChangeStatus = RelationshipStatus.NoChange;
        /// <summary>
        /// Above this count of checked rows, Apply awaits the processor's OnPreApply first: 51
        /// checked rows run it, 50 do not.
        /// </summary>
        private const int ApllyingItemsCountThresholdValue = 50;

        private DataManager _dataService;
        private IFtmDatabaseNext _nextDb;

        /// <summary>
        /// Holds exactly two top-level groups, Couple and ParentChild, each with its own nested
        /// nature items.
        /// </summary>
        private List<RelationTypeDescription> _relationshipTypes;
        /// <summary>
        /// The nested nature item the list is currently filtered by; null until the first load
        /// succeeds.
        /// </summary>
        private RelationTypeDescription _currentRelation;
        private bool _disposedValue = false;

        /// <summary>
        /// Source of the most recent load; each new load cancels it and installs its own, and the
        /// load clears this field in finally only if it is still its own source.
        /// </summary>
        private CancellationTokenSource _cancelTokenSrc = null;
        private bool _updateOperationSuspended = false;

        /// <summary>
        /// Replaced on each successful load with a processor built from that load's ordered IDs;
        /// Apply calls it before and after writing.
        /// </summary>
        private IAdditionalApplyingProcessor _additionalApplyingProcessor;

        public RelationshipEditNatureViewModel(DataManager dataService)
        {
            _dataService = dataService;
            _nextDb = dataService.NextDB;
            IsCloseEnabled = true;

            Relationships = new ObservableCollectionEx<RelationViewModel>();
            _relationshipTypes = new List<RelationTypeDescription>();
            // Nested items are given a provider rather than their group, because the group takes
            // the nested list at construction; provider.Value is filled in right after the group
            // is built.
            var provider = new RelationTypeDescriptionProvider();
            var n2n = new RelationTypeDescription(RelationshipFormatInfo.Format(RelationshipNature.NotMarried), RelationshipNature.NotMarried, null, provider);
            var coupleRelationTypes = new List<RelationTypeDescription>
            {
                n2n,
                new(RelationshipFormatInfo.Format(RelationshipNature.Spouse), RelationshipNature.Spouse, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Partner), RelationshipNature.Partner, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Engaged), RelationshipNature.Engaged, null , provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.CivilUnion), RelationshipNature.CivilUnion, null , provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Unknown), RelationshipNature.Unknown, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.RelationshipStatusUnknown), RelationshipNature.RelationshipStatusUnknown, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.RelationshipStatusUnknown) + " " + Properties.Resources.WithAMarriageFact,
                    RelationshipNature.RelationshipStatusUnknownWithAMarriageFact, null , provider),
                new(Shared.GlobalStrings.All, RelationshipNature.All , null, provider),
            };
            var coupleRelation = new RelationTypeDescription(Properties.Resources.Couple, ParentNatureCouple, coupleRelationTypes, null);
            provider.Value = coupleRelation;
            _relationshipTypes.Add(coupleRelation);

            // A fresh provider, so parent-child items resolve to the ParentChild group and not to
            // Couple.
            provider = new RelationTypeDescriptionProvider();
            var parentChildRelationTypes = new List<RelationTypeDescription>
            {
                new(RelationshipFormatInfo.Format(RelationshipNature.Natural), RelationshipNature.Natural, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Adopted), RelationshipNature.Adopted, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.AdoptionNotInLaw), RelationshipNature.AdoptionNotInLaw, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Foster), RelationshipNature.Foster, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Guardian), RelationshipNature.Guardian, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.SocialNotInLaw), RelationshipNature.SocialNotInLaw, null, provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Step), RelationshipNature.Step, null , provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.Unknown), RelationshipNature.Unknown, null , provider),
                new(RelationshipFormatInfo.Format(RelationshipNature.RelationshipStatusUnknown), RelationshipNature.RelationshipStatusUnknown, null, provider),
            };
            var parentChildRelation = new RelationTypeDescription(Properties.Resources.ParentChild, ParentNatureParentChild, parentChildRelationTypes, null);
            provider.Value = parentChildRelation;
            _relationshipTypes.Add(parentChildRelation);

            // Ongoing is the default couple status, checked from the start and reused whenever
            // statuses are reset.
            _defaultCoupleStatus = new RelationStatusDescription(RelationshipFormatInfo.Format(RelationshipStatus.Ongoing), RelationshipStatus.Ongoing);
            _defaultCoupleStatus.IsChecked = true;
            _relationshipStatuses = new List<RelationStatusDescription>
            {
                new(RelationshipFormatInfo.Format(RelationshipStatus.ApproximatedBegin), RelationshipStatus.ApproximatedBegin),
                _defaultCoupleStatus,
                new(RelationshipFormatInfo.Format(RelationshipStatus.Ended), RelationshipStatus.Ended),
                new(RelationshipFormatInfo.Format(RelationshipStatus.NeverBegan), RelationshipStatus.NeverBegan),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Unknown), RelationshipStatus.Unknown),
                new(RelationshipFormatInfo.Format(RelationshipStatus.NotApplicable), RelationshipStatus.NotApplicable),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Separated), RelationshipStatus.Separated),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Annulled), RelationshipStatus.Annulled),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Private), RelationshipStatus.Private),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Ongoing) + " " + Properties.Resources.WithADeathFact,
                    RelationshipStatus.RelationshipStatusOngoingWithDeathFact),
                new(RelationshipFormatInfo.Format(RelationshipStatus.Ongoing) + " " + Properties.Resources.WithADivorceFact,
                    RelationshipStatus.RelationshipStatusOngoingWithDivorceFact),
                new(Shared.GlobalStrings.All, RelationshipStatus.All)
            };

            Set(_relationshipTypes, "RelationshipsTypes");
            Set(_relationshipStatuses, "RelationshipsStatuses");
            // Only records the sort flags; with updateData false no load starts here.
            SetSortOrder(isSortByPerson1: true, isAscending: true, updateData: false);
            // Builds the apply-status list for Ongoing before any load runs.
            SetCurrentRelationStatus(_defaultCoupleStatus);
            // Starts the first load (NotMarried couples); being async void, the constructor
            // returns at its first await while the load continues.
            SelectRelationshipType(n2n);

        }

        #region Presentation Relationships

        public ObservableCollectionEx<RelationViewModel> Relationships
        {
            get => Get<ObservableCollectionEx<RelationViewModel>>();
            set => Set(value, "Relationships");
        }

        #endregion Presentation Relationships

        #region Presentation Relationships Types

        #region Data

        public string CurrentRelationType
        {
            get
            {
                return _currentRelation?.Title;
            }
        }

        /// <summary>
        /// False when no type is current, since the null-conditional chain then compares null with
        /// Couple.
        /// </summary>
        public bool IsCurrentRelationCouple
        {
            get
            {
                return _currentRelation?.Parent?.RNature == ParentNatureCouple;
            }
        }

        /// <summary>
        /// Makes relationType current and rebuilds the apply-nature list; also shows or hides the
        /// couple statuses when the group changes.
        /// </summary>
        public void SetCurrentRelationType(RelationTypeDescription relationType)
        {
            // Null when the group is unchanged, true when moving into Couple, false when moving
            // into ParentChild; e.g. Spouse to Natural gives false, Natural to Spouse gives true,
            // and the first call (no current type) with NotMarried gives true.
            bool? hideStatusStartValue = _currentRelation?.Parent?.RNature != relationType.Parent.RNature
                ? relationType.Parent.RNature == ParentNatureCouple
                : null;

            var currRelation = _currentRelation;
            _currentRelation = relationType;
            RaisePropertyChanged(nameof(CurrentRelationType));
            RaisePropertyChanged(nameof(IsCurrentRelationCouple));
            RaisePropertyChanged(nameof(CurrentRelationStatus));

            // Offers every sibling nature except All, the marriage-fact variant and the current
            // one; with Spouse current this yields NotMarried, Partner, Engaged, CivilUnion,
            // Unknown and RelationshipStatusUnknown.
            var types = from item in relationType.Parent.NestedItems
                        where item.RNature != RelationshipNature.All &&
                        item.RNature != RelationshipNature.RelationshipStatusUnknownWithAMarriageFact &&
                        item.RNature != relationType.RNature
                        select item;

            // The marriage-fact filter is stored as RelationshipStatusUnknown (see
            // ApplyButtonClick), so that nature would not be a change and is dropped.
            if(relationType.RNature == RelationshipNature.RelationshipStatusUnknownWithAMarriageFact)
            {
                types = types.Where(item => item.RNature != RelationshipNature.RelationshipStatusUnknown);
            }

            var collection = types.ToList();
            // No change is always first and selected by default, so Apply stays disabled until a
            // real choice is made or a status is chosen.
            collection.Insert(0, new RelationTypeDescription(Properties.Resources.NoChange, NoChangeNature, null,
                null));
            AvailableToApplyRelationships = collection;
            ApplyingRelationship = AvailableToApplyRelationships.First();

            ApplyButtonCmd.RaiseCanExecuteChanged();

            if(hideStatusStartValue == true)
            {
                // On the first call nothing is stashed, so this returns without changes.
                ShowCoupleRelationStatusesToUser();
            }
            else if(hideStatusStartValue == false)
            {
                // The previous couple type is remembered so the same statuses come back if the
                // user returns to it.
                HideCoupleRelationStatusesFromUser(currRelation);
            }
        }

        public IList<RelationTypeDescription> RelationshipsTypes => Get<IList<RelationTypeDescription>>();

        public string Person1Title
        {
            get => Get<string>();
            set => Set(value, "Person1Title");
        }

        public string Person2Title
        {
            get => Get<string>();
            set => Set(value, "Person2Title");
        }

        public bool IsSortedByPerson1
        {
            get => Get<bool>();
            set => Set(value, "IsSortedByPerson1");
        }

        public bool IsSortAscending
        {
            get => Get<bool>();
            set => Set(value, "IsSortAscending");
        }

        #endregion Data

        #region Commands

        /// <summary>
        /// The command is created on first access and then returned from the property store.
        /// </summary>
        public RelayCommand<RelationTypeDescription> SelectRelationshipTypeCommand
        {
            get => Get<RelayCommand<RelationTypeDescription>>() 
                ?? CreateCommand<RelationTypeDescription>(SelectRelationshipType);
        }

        /// <summary>
        /// Reloads for the clicked type and, only after the load succeeds, moves the check marks,
        /// column titles and apply lists; clicking the already checked type does nothing.
        /// </summary>
        private async void SelectRelationshipType(RelationTypeDescription value)
        {
            if (!value.IsChecked)
            {
                CancellationTokenSource cts = null;
                try
                {
                    IsDataProcessing = true;
                    // Cancels any running load so its results are thrown away after its await.
                    _cancelTokenSrc?.Cancel();
                    cts = _cancelTokenSrc = new CancellationTokenSource();

                    // While couple statuses are hidden, the status used for the query comes from
                    // the stash or the default rather than from _currentStatus, which is null
                    // then.
                    await UpdateRelationships(value, GetCoupleStatusDescriptionForRelation(value), null, 
                        _cancelTokenSrc.Token);

                    // Clears every group and nested check before marking the chosen item and its
                    // group, so exactly one nature and one group stay checked.
                    _relationshipTypes.ForEach(item =>
                    {
                        item.IsChecked = false;
                        item.NestedItems?.ForEach(nitem => nitem.IsChecked = false);
                    });
                    value.IsChecked = true;
                    value.Parent.IsChecked = true;

                    if (value.Parent.RNature == RelationshipNature.Couple)
                    {
                        Person1Title = Properties.Resources.Person1;
                        Person2Title = Properties.Resources.Person2;
                    }
                    else if (value.Parent.RNature == RelationshipNature.ParentChild)
                    {
                        Person1Title = Shared.GlobalStrings.Parent;
                        Person2Title = Shared.GlobalStrings.Child;
                    }
                    SetCurrentRelationType(value);

                    RefreshAllItemsIsSelected();
                }
                catch (OperationCanceledException)
                {
                    // A cancelled or superseded load leaves the earlier selection, rows and check
                    // marks as they were.
                    return;
                }
                catch (Exception)
                {
                    // Any other failure also ends the load here, without changing the selection.
                    return;
                }
                finally
                {
                    IsDataProcessing = false;
                    // Re-enables Close, which CloseButtonClick disables while it waits for a load
                    // to cancel.
                    IsCloseEnabled = true;
                    // Only the source of this load is ended: a newer load has its own.
                    cts?.Dispose();
                    if (_cancelTokenSrc == cts)
                        _cancelTokenSrc = null;
                }
            }
        }

        /// <summary>
        /// Same flow as SelectRelationshipType but keeps the current type and changes only the
        /// couple status filter.
        /// </summary>
        private async void SelectRelationshipStatus(RelationStatusDescription value)
        {
            if (!value.IsChecked)
            {
                CancellationTokenSource cts = null;
                try
                {
                    IsDataProcessing = true;
                    _cancelTokenSrc?.Cancel();
                    cts = _cancelTokenSrc = new CancellationTokenSource();

                    await UpdateRelationships(_currentRelation, value, null, _cancelTokenSrc.Token);

                    // Unchecks every status so only the chosen one remains checked.
                    _relationshipStatuses.ForEach(item => item.IsChecked = false);
                    value.IsChecked = true;
                    SetCurrentRelationStatus(value);

                    RefreshAllItemsIsSelected();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    IsDataProcessing = false;
                    IsCloseEnabled = true;
                    // Only the source of this load is ended: a newer load has its own.
                    cts?.Dispose();
                    if (_cancelTokenSrc == cts)
                        _cancelTokenSrc = null;
                }
            }
        }

        /// <summary>
        /// Records the status filter and rebuilds the apply-status list from the statuses other
        /// than the current one.
        /// </summary>
        public void SetCurrentRelationStatus(RelationStatusDescription relationStatus)
        {
            _currentStatus = relationStatus;
            RaisePropertyChanged(nameof(CurrentRelationStatus));

            // With Ongoing current this leaves ApproximatedBegin, Ended, NeverBegan, Unknown,
            // NotApplicable, Separated, Annulled and Private; All and the two fact variants are
            // never offered.
            var statuses = from item in _relationshipStatuses
                           where item.Status != relationStatus.Status
                           && item.Status != RelationshipStatus.All &&
                           item.Status != RelationshipStatus.RelationshipStatusOngoingWithDeathFact &&
                           item.Status != RelationshipStatus.RelationshipStatusOngoingWithDivorceFact
                           select item;

            // The death and divorce fact filters are stored as Ongoing, so Ongoing would not be a
            // change and is removed.
            if (relationStatus.Status == RelationshipStatus.RelationshipStatusOngoingWithDeathFact
                || relationStatus.Status == RelationshipStatus.RelationshipStatusOngoingWithDivorceFact)
            {
                statuses = statuses.Where(item => item.Status != RelationshipStatus.Ongoing);
            }

            var statusList = statuses.ToList();
            statusList.Insert(0, new RelationStatusDescription(Properties.Resources.NoChange, RelationshipStatus.NoChange));
            AvailableToApplyRelationshipsStatuses = statusList;
            ApplyingRelationshipStatus = AvailableToApplyRelationshipsStatuses.First();
            ApplyButtonCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Stashes the couple status, its apply choice and the couple type, then empties the status
        /// display and apply list while a parent-child type is shown.
        /// </summary>
        private void HideCoupleRelationStatusesFromUser(RelationTypeDescription lastCoupleRelationType)
        {
            _hiddenCurrentRelation = lastCoupleRelationType;
            _hiddenCurrentStatus = _currentStatus;
            _currentStatus = null;
            RaisePropertyChanged(nameof(CurrentRelationStatus));

            _hidedApplyingRelationshipStatus = ApplyingRelationshipStatus;
            ApplyingRelationshipStatus = null;
            // An empty list plus a null applying status means Apply ignores status while
            // parent-child rows are listed.
            AvailableToApplyRelationshipsStatuses = Enumerable.Empty<RelationStatusDescription>();

            ApplyButtonCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Brings couple statuses back after a parent-child type; if nothing was stashed, leaves
        /// everything as it is.
        /// </summary>
        private void ShowCoupleRelationStatusesToUser()
        {
            if(_hiddenCurrentStatus == null)
            {
                return;
            }

            // Returning to the same couple type restores both the status filter and the apply
            // choice; any other couple type falls back to Ongoing.
            if(_currentRelation == _hiddenCurrentRelation)
            {
                SetCurrentRelationStatus(_hiddenCurrentStatus);
                ApplyingRelationshipStatus = _hidedApplyingRelationshipStatus;
            }
            else
            {
                // Unchecks all statuses so the default Ongoing is the only one checked.
                _relationshipStatuses.ForEach(item =>
                    item.IsChecked = false
                );
                SetCurrentRelationStatus(_defaultCoupleStatus);
                AvailableToApplyRelationshipsStatuses.ForEach(item => item.IsChecked = false);
                _defaultCoupleStatus.IsChecked = true;
            }

            ApplyButtonCmd.RaiseCanExecuteChanged();

            // Clears the stash so a later show call returns early until the next hide.
            _hiddenCurrentStatus = null;
            _hidedApplyingRelationshipStatus = null;
            _hiddenCurrentRelation = null;
        }

        private RelationStatusDescription _currentStatus;
        private readonly RelationStatusDescription _defaultCoupleStatus;
        private RelationStatusDescription _hiddenCurrentStatus;
        private RelationStatusDescription _hidedApplyingRelationshipStatus;
        private RelationTypeDescription _hiddenCurrentRelation;

        /// <summary>
        /// Picks the status to query with: while statuses are hidden, the stashed status for the
        /// stashed type or Ongoing for any other type; otherwise the current status.
        /// </summary>
        private RelationStatusDescription GetCoupleStatusDescriptionForRelation(RelationTypeDescription coupleRelationType)
        {
            if(_hiddenCurrentStatus != null)
            {
                if(coupleRelationType == _hiddenCurrentRelation)
                {
                    return _hiddenCurrentStatus;
                }
                else
                {
                    return _defaultCoupleStatus;
                }
            }
            else
            {
                return _currentStatus;
            }
        }

        #endregion Commands

        #endregion Presentation Relationships Types


        #region Presentation Relationships Statuses

        #region Data

        public IList<RelationStatusDescription> RelationshipsStatuses => Get<IList<RelationStatusDescription>>();

        private List<RelationStatusDescription> _relationshipStatuses;

        public string CurrentRelationStatus
        {
            get
            {
                return _currentStatus?.Title;
            }
        }

        #endregion Data

        #region Commands

        public RelayCommand<RelationStatusDescription> SelectRelationshipStatusCommand
        {
            get => Get<RelayCommand<RelationStatusDescription>>()
                ?? CreateCommand<RelationStatusDescription>(SelectRelationshipStatus);
        }

        #endregion Commands

        #endregion Presentation Relationships Statuses


        #region Updating Relationships List

        /// <summary>
        /// Loads the rows for a type and status off the UI thread and replaces Relationships,
        /// re-checking rows whose Id is in checkedIDs; throws OperationCanceledException when ct is
        /// cancelled.
        /// </summary>
        private async Task UpdateRelationships(RelationTypeDescription rtd, RelationStatusDescription rsd, 
            IReadOnlyCollection<int> checkedIDs, CancellationToken ct)
        {
            List<RelationViewModel> processedItem = null;
            if (rtd.Parent.RNature == ParentNatureCouple)
            {
                var tuple = await Task.Run(() =>
                {
                    // The manager is cast to the extended interface that supplies the filtered
                    // query.
                    var manager = _nextDb.DbRelationshipManager as IExtendedDbRelationshipManager;

                    // All means no nature filter (null); the marriage-fact variant queries
                    // RelationshipStatusUnknown and sets the matching flag below, e.g. All gives
                    // null and Spouse gives its own value.
                    int? nature = (rtd.RNature == RelationshipNature.RelationshipStatusUnknownWithAMarriageFact) ?
                        (int)RelationshipNature.RelationshipStatusUnknown :
                        (rtd.RNature == RelationshipNature.All ? (int?)null : (int)rtd.RNature);
                    // The death and divorce fact variants query Ongoing plus a flag; All gives
                    // null, so no status filter is applied.
                    int? status = (rsd.Status == RelationshipStatus.RelationshipStatusOngoingWithDeathFact ||
                        rsd.Status == RelationshipStatus.RelationshipStatusOngoingWithDivorceFact) ?
                        (int)RelationshipStatus.Ongoing : (rsd.Status == RelationshipStatus.All ? (int?)null : (int)rsd.Status);

                    var resultsTask = manager.GetRelationsByNatureAndStatus(nature, status, IsSortedByPerson1,
                        IsSortAscending, rtd.RNature == RelationshipNature.RelationshipStatusUnknownWithAMarriageFact,
                        rsd.Status == RelationshipStatus.RelationshipStatusOngoingWithDeathFact,
                        rsd.Status == RelationshipStatus.RelationshipStatusOngoingWithDivorceFact);

                    try
                    {
                        // Waits with ct so a cancel interrupts the wait with
                        // OperationCanceledException; a fault arrives as AggregateException and
                        // its inner exception is rethrown.
                        Task.WaitAll(new Task[] { resultsTask }, ct);
                    }
                    catch (AggregateException ex)
                    {
                        throw ex.InnerException;
                    }
                    var items = resultsTask.Result;

                    // The processor gets this load's ordered IDs and is shared with every row
                    // built below.
                    var processor = new CoupleAdditionalApplyingProcessor(items.GetOrderedIDs());
                    _additionalApplyingProcessor = processor;

                    var list = new List<RelationViewModel>(items.Count);
                    for (int i = 0; i < items.Count; ++i)
                    {
                        // Titles are passed only when the matching filter is set; with All (null
                        // filter) each row gets null for that title.
                        var item = new CoupleRelationViewModel(i, items, _nextDb.DbRelationshipManager, _nextDb.DbPersonManager,
                            nature != null ? rtd.Title : null, status != null ? rsd.Title : null,
                            processor);
                        if(checkedIDs != null && checkedIDs.Contains(item.Id))
                        {
                            item.IsChecked = true;
                        }
                        // Each row reports check changes back through
                        // ISelectionFeedback.OnItemSelected.
                        item.SelectionFeedback = this;
                        list.Add(item);
                    }
                    return (items, list);
                }, ct);
                processedItem = tuple.list;
            }
            else if (rtd.Parent.RNature == ParentNatureParentChild)
            {
                var tuple = await Task.Run(() =>
                {
                    // Parent-child natures have no All or fact variants, so the nature value is
                    // passed as is; the manager receives the inverse of IsSortedByPerson1.
                    var manager = _nextDb.DbChildRelationshipManager as IExtendedDbChildRelationshipManager;
                    var resultsTask = manager.GetRelationshipsByNature(
                        (int)rtd.RNature, !IsSortedByPerson1, IsSortAscending);

                    try
                    {
                        Task.WaitAll(new Task[] { resultsTask }, ct);
                    }
                    catch (AggregateException ex)
                    {
                        throw ex.InnerException;
                    }
                    var items = resultsTask.Result;

                    // Unlike the couple processor, this one also receives the loaded items.
                    var processor = new ParentChildAdditionalApplyingProcessor(items.GetOrderedIDs(), items);
                    _additionalApplyingProcessor = processor; 

                    var list = new List<RelationViewModel>(items.Count);
                    for (int i = 0; i < items.Count; ++i)
                    {
                        var item = new ParentChildRelationViewModel(
                            i, items, _nextDb.DbChildRelationshipManager, rtd.Title, processor);
                        if (checkedIDs != null && checkedIDs.Contains(item.Id))
                        {
                            item.IsChecked = true;
                        }
                        item.SelectionFeedback = this;
                        list.Add(item);
                    }
                    return (items, list);
                }, ct);
                processedItem = tuple.list;
            }

            // A load superseded while its background task ran stops here, so it never overwrites
            // the newer load's rows.
            ct.ThrowIfCancellationRequested();

            Relationships.Reset(processedItem.ToList(), true);
        }

        /// <summary>
        /// Resumes database update operations only if this instance suspended them, and runs its
        /// body once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_updateOperationSuspended)
                    {
                        _dataService.NextDB.ResumeUpdateOperations();
                        _updateOperationSuspended = false;
                    }
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stores the sort flags and, when updateData is true, reloads with the current filters
        /// while keeping the same rows checked.
        /// </summary>
        private async void SetSortOrder(bool isSortByPerson1, bool isAscending, bool updateData )
        {
            IsSortedByPerson1 = isSortByPerson1;
            IsSortAscending = isAscending;
            if (updateData)
            {
                CancellationTokenSource cts = null;
                try
                {
                    IsDataProcessing = true;
                    _cancelTokenSrc?.Cancel();
                    cts = _cancelTokenSrc = new CancellationTokenSource();
                    var ct = _cancelTokenSrc.Token;

                    HashSet<int> selected = null;
                    // Checked Ids are gathered before the reload so the new, re-sorted rows can be
                    // checked again.
                    if(Relationships.Count > 0)
                    {
                        selected = new HashSet<int>();
                        await Task.Run(() =>
                        {
                            foreach (var item in Relationships)
                            {
                                if (item.IsChecked)
                                {
                                    selected.Add(item.Id);
                                }
                                // Checks for cancellation per row so a long list stops early when
                                // another load starts.
                                ct.ThrowIfCancellationRequested();
                            }
                        }, ct);
                        
                    }

                    await UpdateRelationships(_currentRelation, _currentStatus, selected, ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    IsDataProcessing = false;
                    // Only the source of this load is ended: a newer load has its own.
                    cts?.Dispose();
                    if (_cancelTokenSrc == cts)
                        _cancelTokenSrc = null;
                }
            }
        }

        #endregion Updating Relationships List

        #region Presentation 1-st Column Control

        #region Commands

        public RelayCommand Person1ColumnClickCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(Person1ColumnClick);
        }
        
        /// <summary>
        /// Clicking the column already sorted on flips the direction; clicking it when Person2 is
        /// sorted switches column and keeps the direction, e.g. Person1 ascending becomes Person1
        /// descending.
        /// </summary>
        private void Person1ColumnClick()
        {
            if (IsSortedByPerson1)
            {
                SetSortOrder(isSortByPerson1: true, isAscending: !IsSortAscending, updateData: true);
            }
            else
            {
                SetSortOrder(isSortByPerson1: true, isAscending: IsSortAscending, updateData: true);
            }
        }

        #endregion Commands

        #endregion Presentation 1-st Column Control


        #region Presentation 2-nd Column Control

        #region Commands

        public RelayCommand Person2ColumnClickCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(Person2ColumnClick);
        }

        /// <summary>
        /// Mirror of Person1ColumnClick: Person1 ascending becomes Person2 ascending, and Person2
        /// ascending becomes Person2 descending.
        /// </summary>
        private void Person2ColumnClick()
        {
            if (IsSortedByPerson1)
            {
                SetSortOrder(isSortByPerson1: false, isAscending: IsSortAscending, updateData: true);
            }
            else
            {
                SetSortOrder(isSortByPerson1: false, isAscending: !IsSortAscending, updateData: true);
            }
        }

        #endregion Commands

        #endregion Presentation 2-nd Column Control


        #region Presentation Buttons Controls

        #region Data

        public bool IsDataProcessing
        {
            get => Get<bool>();
            set => Set(value, "IsDataProcessing");
        }

        public bool IsCloseEnabled
        {
            get => Get<bool>();
            set => Set(value, "IsCloseEnabled");
        }


        #endregion Data

        #region Commands

        public RelayCommand CloseButtonCmd
        {
            get => Get<RelayCommand>() ?? CreateCommand(CloseButtonClick);
        }

        /// <summary>
        /// While a load runs, Close only cancels it and disables itself; the dialog closes on a
        /// later click once IsDataProcessing is false.
        /// </summary>
        private void CloseButtonClick()
        {
            if (IsDataProcessing)
            {
                _cancelTokenSrc?.Cancel();
                IsCloseEnabled = false;
            }
            else
            {
                ClosingRequest?.Invoke(this, true);
            }
        }

        /// <summary>
        /// Raised with true when the user asks to close and no load is running.
        /// </summary>
        public event EventHandler<bool> ClosingRequest;


        public RelayCommand WindowClosingCmd
        {
            get => Get<RelayCommand>() ?? CreateCommand(OnWindowClosing);
        }

        /// <summary>
        /// Cancels a running load when the window closes so its results are not applied.
        /// </summary>
        private void OnWindowClosing()
        {
            if(IsDataProcessing)
            {
                _cancelTokenSrc?.Cancel();
            }
        }

        #endregion Commands

        #endregion Presentation Buttons Controls

        #region Presentation Apply Control

        #region Data

        public IEnumerable<RelationTypeDescription> AvailableToApplyRelationships
        {
            get => Get<IEnumerable<RelationTypeDescription>>();
            set => Set(value, "AvailableToApplyRelationships");
        }

        public RelationTypeDescription ApplyingRelationship
        {
            get => Get<RelationTypeDescription>();
            set
            {
                Set(value, "ApplyingRelationship");
                ApplyButtonCmd.RaiseCanExecuteChanged();
            }
        }

        public IEnumerable<RelationStatusDescription> AvailableToApplyRelationshipsStatuses
        {
            get => Get<IEnumerable<RelationStatusDescription>>();
            set => Set(value, "AvailableToApplyRelationshipsStatuses");
        }

        public RelationStatusDescription ApplyingRelationshipStatus
        {
            get => Get<RelationStatusDescription>();
            set
            {
                Set(value, "ApplyingRelationshipStatus");
                ApplyButtonCmd.RaiseCanExecuteChanged();
            }
        }

        #endregion Data

        #region Commands

        public RelayCommand ApplyButtonCmd
        {
            get => Get<RelayCommand>() ?? CreateCommand(ApplyButtonClick, ApplyButtonCanExecute);
        }

        /// <summary>
        /// Enabled only with at least one checked row and when the applying nature is not No change
        /// or the applying status's Status differs from NoChangeStatus; a null applying status
        /// gives a null Status, which counts as differing.
        /// </summary>
        private bool ApplyButtonCanExecute()
        {
            var statusList = Relationships?.Where(x => x.IsChecked).ToList();
            return statusList?.Any() == true && (ApplyingRelationship.RNature != NoChangeNature ||
                ApplyingRelationshipStatus?.Status != NoChangeStatus);
        }

        /// <summary>
        /// Writes the chosen nature and status to every checked row inside one transaction scope,
        /// then raises RelationsChanged.
        /// </summary>
        private async void ApplyButtonClick()
        {
            List<RelationViewModel> processedItem = new List<RelationViewModel>();
            RelationViewModel lastApplied = null;

            var isCurrentRelationCouple = _currentRelation?.Parent?.RNature == ParentNatureCouple;

            var relationships = Relationships;
            // Loads clear _cancelTokenSrc in their finally, so with no load running
            // CancellationToken.None is used.
            var ct = _cancelTokenSrc?.Token ?? CancellationToken.None;
            if (relationships.Where(item =>
                {
                    ct.ThrowIfCancellationRequested();
                    return item.IsChecked;
                }).ToList().Count > ApllyingItemsCountThresholdValue)
            {
                // The processor from the most recent load gets its pre-apply step only for
                // selections larger than the threshold.
                await (_additionalApplyingProcessor?.OnPreApply());
            }
            using (var scope = new FtmTransactionScope(false))
            {
                var commands = new CommandRelations(isCurrentRelationCouple, MyFamilyShared.Instance.KinshipManagerTransactionService, true);

                var itemsToRemove = new List<RelationViewModel>();

                var typeDescription = ApplyingRelationship;
                var statusDescription = ApplyingRelationshipStatus;
                // The marriage-fact choice is written as RelationshipStatusUnknown, the same value
                // the filter queries.
                var nature = typeDescription.RNature == RelationshipNature.RelationshipStatusUnknownWithAMarriageFact ?
                    (int)RelationshipNature.RelationshipStatusUnknown : (int)typeDescription.RNature;
                // Null when statuses are hidden or All is chosen; the death and divorce fact
                // variants are written as Ongoing.
                var status = statusDescription == null ? (int?)null :
                    statusDescription.Status == RelationshipStatus.RelationshipStatusOngoingWithDeathFact ||
                    statusDescription.Status == RelationshipStatus.RelationshipStatusOngoingWithDivorceFact ?
                    (int)RelationshipStatus.Ongoing : statusDescription.Status == RelationshipStatus.All ? (int?)null : (int)statusDescription.Status;

                // "No change" leaves the field as it is: it is never written as a value.
                var sameNatureSelected = typeDescription.RNature == _currentRelation.RNature || typeDescription.RNature == NoChangeNature;
                // True when the choice equals the current status or is No change; with statuses
                // hidden both sides are null, so it is also true.
                var sameStatusSelected = statusDescription?.Status == _currentStatus?.Status || statusDescription?.Status == NoChangeStatus;

                var selectedStatus = (int?)_currentStatus?.Status;

                Relationships.ForEach(item =>
                {
                    if(item.IsChecked)
                    {
                        // Rows that may leave the current filter are added to itemsToRemove: every
                        // parent-child row, any row whose nature changes, or any couple row
                        // filtered by a specific status.
                        if(!isCurrentRelationCouple ||
                            !sameNatureSelected || (selectedStatus.HasValue &&
                            selectedStatus.Value != (int)RelationshipStatus.All))
                        {
                            itemsToRemove.Add(item);
                            if (!sameNatureSelected)
                            {
                                item.ApplyNewNature(nature);
                            }
                            // Status is written only for couples, only for a real value and only
                            // when it differs from the current filter.
                            if(isCurrentRelationCouple && status != null && !sameStatusSelected)
                            {
                                item.ApplyNewStatus(status.Value);
                            }
                        }
                        else
                        {
                            if (!sameNatureSelected)
                            {
                                item.ApplyNewNature(nature);
                            }
                            if (isCurrentRelationCouple && status != null && !sameStatusSelected)
                            {
                                item.ApplyNewStatus(status.Value);
                            }
                        }
                        lastApplied = item;
                        processedItem.Add(item);
                        // A cancel throws out of the loop before Complete, so the scope is left
                        // without completing.
                        ct.ThrowIfCancellationRequested();
                    }
                });

                _additionalApplyingProcessor?.OnPostApply();

                // Reached only when every checked row was applied without throwing.
                scope.Complete();
            }

            // Raised after the scope is disposed, so listeners see the completed writes.
            RelationsChanged?.Invoke();
        }

        #endregion Commands

        #endregion Presentation Apply


        #region Presentation Controls

        #region Data

        #endregion Data

        #region Commands

        public RelayCommand HelpCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(HelpCommandExecute);
        }

        private void HelpCommandExecute()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(),
                    System.Windows.Forms.HelpNavigator.Topic,
                    "d_people/b_building_a_family_history/manage_relationships.htm");
        }

        #endregion Commands

        #endregion Presentation Controls


        #region Presentation Relationships Selection

        #region Data

        /// <summary>
        /// Setting it pushes the value to every row; a set coming from RefreshAllItemsIsSelected
        /// only updates the box, because the flag is already raised.
        /// </summary>
        public bool AllItemsIsSelected
        {
            get => Get<bool>();
            set
            {
                if (Get<bool>() != value)
                {
                    Set(value, "AllItemsIsSelected");

                    if (!_disableFeedbackProcessing)
                    {
                        // Suppresses each row's OnItemSelected callback during the bulk change, so
                        // the check state is recomputed once instead of once per row.
                        _disableFeedbackProcessing = true;
                        Relationships.ForEach(item => item.IsChecked = value);
                        _disableFeedbackProcessing = false;
                        ApplyButtonCmd.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        #endregion Data

        #region Commands

        /// <summary>
        /// Raised while rows are changed in bulk or the select-all box is being recomputed, to stop
        /// the two from feeding back into each other.
        /// </summary>
        private bool _disableFeedbackProcessing = false;

        /// <summary>
        /// Called by a row when its check changes; recomputes the select-all box and Apply
        /// availability unless a bulk change is running.
        /// </summary>
        void ISelectionFeedback.OnItemSelected(RelationViewModel selectedItem)
        {
            if (!_disableFeedbackProcessing)
            {
                RefreshAllItemsIsSelected();
                ApplyButtonCmd.RaiseCanExecuteChanged();
            }
        }

        private void RefreshAllItemsIsSelected()
        {
            try
            {
                _disableFeedbackProcessing = true;
                // An empty list gives false, so select-all is never shown checked with no rows.
                AllItemsIsSelected = Relationships.Any() && Relationships.All(item => item.IsChecked);
            }
            finally
            {
                _disableFeedbackProcessing = false;
            }
        }

        /// <summary>
        /// Raised after a successful Apply so the owner can refresh anything showing these
        /// relationships.
        /// </summary>
        public event Action RelationsChanged;

        #endregion Commands

        #endregion Presentation Relationships Selection  
        
    }
}
