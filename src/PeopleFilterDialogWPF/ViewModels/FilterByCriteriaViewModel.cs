/*
 * Drives the filter-by-criteria dialog as a chain of dependent choices. Checking a group radio
 * button asks the model for that group's filters. When the model reports lists through
 * UpdatedFilters, UpdatedFilterCriteria and UpdatedFilterOprations, the handlers rebuild the
 * matching collection and select its first entry. Each selection setter then passes the choice
 * back to the model, so one group change can ripple down to the operation. The selected
 * operation's flags decide which value inputs count, whether OK is enabled and what GenerateJSON
 * hands to the model; CloseWindow and Result must be assigned before OK or Cancel run.
 */
using System;
using System.Collections.ObjectModel;
using FTM.Shared;
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class FilterByCriteriaViewModel : PeopleFilterViewModelBase<IFilterByCriteriaModel>
    {
        /// <summary>
        /// Backing state for the group radio buttons and the two check boxes; each setter returns
        /// early on an unchanged value, so nothing reloads or notifies twice.
        /// </summary>
        private bool isVitalFactChecked;
        private bool isAllFactChecked;
        private bool isOtherChecked;
        private bool isAlternateFactedChecked;
        private bool isMatchAllValueChecked;

        private FactTypeViewModel selectedFilter;
        private FilterCriteriaViewModel selectedCriteria;
        private FilterOperationViewModel selectedFilterOperation;

        /// <summary>
        /// Section flags set from the selected filter, criterion and operation; a null selection
        /// leaves them at their previous values.
        /// </summary>
        private bool _isVisibilityAlternateFact;
        private bool _isVisibilityMatchValues;
        private bool _isVisibilityCriteria;
        private bool _isEnableMatchValues;
        /// <summary>
        /// Class constructor. Initialize property and commands
        /// </summary>
        public FilterByCriteriaViewModel(IFilterByCriteriaModel model)
            : base(model)
        {
            // Both sections start visible and 'All' starts ticked until a selection says
            // otherwise.
            IsVisibilityAlternateFact =
                IsVisibilityMatchValues = IsMatchAllValueChecked = true;

            // Commands and ValueVM are created before the first load because selecting an
            // operation touches OKCommand and ValueVM.
            InitCommands();

            ValueVM = new ValueViewModel(this);

            // Subscribing before IsVitalFactChecked is set lets the handlers catch any lists that
            // the first LoadFilters call reports.
            this.Model.UpdatedFilters += OnUpdatedFilterList;
            this.Model.UpdatedFilterCriteria += OnUpadatedFilterCriteria;
            this.Model.UpdatedFilterOprations += OnUpdatedFilterOperations;

            // Goes through the setter: the field starts false, so this loads the Vital group.
            IsVitalFactChecked = true;
        }

        /// <summary>
        /// Returns when radio button 'All Vital Facts' is checked
        /// </summary>
        public bool IsVitalFactChecked
        {
            get
            {
                return this.isVitalFactChecked;
            }

            set
            {
                if (value == this.isVitalFactChecked)
                {
                    return;
                }

                this.isVitalFactChecked = value;
                // Unchecking only stores false and notifies; only a newly checked button loads a
                // group, and the same holds for the other two buttons.
                if (this.isVitalFactChecked)
                {
                    this.Model.LoadFilters(FilterGroups.Vital);
                }

                this.RaisePropertyChanged("IsVitalFactChecked");
            }
        }

        /// <summary>
        /// Returns when radio button 'All Facts' is checked
        /// </summary>
        public bool IsAllFactChecked
        {
            get
            {
                return this.isAllFactChecked;
            }

            set
            {
                if (value == this.isAllFactChecked)
                {
                    return;
                }

                this.isAllFactChecked = value;

                if (this.isAllFactChecked)
                {
                    this.Model.LoadFilters(FilterGroups.All);
                }
                this.RaisePropertyChanged("IsAllFactChecked");
            }
        }

        /// <summary>
        /// Returns when radio button 'Other' is checked
        /// </summary>
        public bool IsOtherChecked
        {
            get
            {
                return this.isOtherChecked;
            }

            set
            {
                if (value == this.isOtherChecked)
                {
                    return;
                }

                this.isOtherChecked = value;
                if (this.isOtherChecked)
                {
                    this.Model.LoadFilters(FilterGroups.Other);
                }
                this.RaisePropertyChanged("IsOtherChecked");
            }
        }

        /// <summary>
        /// Returns when check box 'Alternate Facts' is checked
        /// </summary>
        public bool IsAlternateFactChecked
        {
            get
            {
                return this.isAlternateFactedChecked;
            }

            set
            {
                if (value == this.isAlternateFactedChecked)
                {
                    return;
                }

                this.isAlternateFactedChecked = value;
                this.RaisePropertyChanged("IsAlternateFactChecked");
            }
        }

        /// <summary>
        /// Returns when check box 'All' is checked
        /// </summary>
        public bool IsMatchAllValueChecked
        {
            get
            {
                return this.isMatchAllValueChecked;
            }

            set
            {
                if (value == this.isMatchAllValueChecked)
                {
                    return;
                }

                this.isMatchAllValueChecked = value;
                this.RaisePropertyChanged("IsMatchAllValueChecked");
            }
        }

        /// <summary>
        /// Returns when check box 'Any' is checked
        /// </summary>
        public bool IsMatchAnyValueChecked { get; set; }

        /// <summary>
        /// Returns list of filters
        /// </summary>
        public ObservableCollection<FactTypeViewModel> Filters { get; set; }

        /// <summary>
        /// Returns list of filter criterias
        /// </summary>
        public ObservableCollection<FilterCriteriaViewModel> FilterCriteria { get; set; }

        /// <summary>
        /// Returns list of filter operations
        /// </summary>
        public ObservableCollection<FilterOperationViewModel> FilterOperations { get; set; }

        /// <summary>
        /// Returns object of the selected filter
        /// </summary>
        public FactTypeViewModel SelectedFilter
        {
            get
            {
                return this.selectedFilter;
            }

            set
            {
                if (value == this.selectedFilter)
                {
                    return;
                }

                this.selectedFilter = value;

                if (this.SelectedFilter != null)
                {
                    // The filter's fact flags are applied first, so the criterion selected
                    // afterwards can override them.
                    IsVisibilityMatchValues = selectedFilter.Model.Fact.HasBinaryOperators;
                    IsVisibilityAlternateFact = selectedFilter.Model.Fact.HasAlternateFact;

                    // Tells the model the new filter; the model may answer with a new criteria
                    // list through UpdatedFilterCriteria.
                    this.Model.ChangedSelectedFilter(this.selectedFilter.Model);
                }

                RaisePropertyChanged("SelectedFilter");
            }
        }

        /// <summary>
        /// Returns object of the selected filter criteria
        /// </summary>
        public FilterCriteriaViewModel SelectedFilterCriteria
        {
            get
            {
                return this.selectedCriteria;
            }

            set
            {
                if (value == this.selectedCriteria)
                {
                    return;
                }

                this.selectedCriteria = value;

                if (this.SelectedFilterCriteria != null)
                {
                    // A criterion's own flags replace those taken from the filter.
                    IsVisibilityMatchValues = this.selectedCriteria.Model.HasBinaryOperators;
                    IsVisibilityAlternateFact = this.selectedCriteria.Model.HasAlternateFact;

                    // The model may answer with a new operation list through
                    // UpdatedFilterOprations.
                    this.Model.ChangedSeletedFilterCriteria(this.selectedCriteria.Model);
                }

                RaisePropertyChanged("SelectedFilterCriteria");
            }
        }

        /// <summary>
        /// Returns object of the selected filter operation
        /// </summary>
        public FilterOperationViewModel SelectedFilterOperation
        {
            get
            {
                return this.selectedFilterOperation;
            }

            set
            {
                if (value == this.selectedFilterOperation)
                {
                    return;
                }

                this.selectedFilterOperation = value;

                // OK is re-evaluated for every operation; with no operation it is disabled.
                if (this.selectedFilterOperation != null)
                {
                    // Match-value options are enabled only for operations with the Binary flag;
                    // GenerateJSON sends a match-all choice only while this is true.
                    IsEnableMatchValues = this.selectedFilterOperation.IsRelativeOperatorsEnabled;
                }

                this.OKCommand.RaiseCanExecuteChanged();

                // Re-validates the value against the new operation; the outcome reaches OK through
                // HasErrors in OKButtonCanExecute.
                ValueVM.UpdateValueDataErrorInfo();

                RaisePropertyChanged("SelectedFilterOperation");
            }
        }

        /// <summary>
        /// Returns of visibility 'Alternate Facts'
        /// </summary>
        public bool IsVisibilityAlternateFact
        {
            get
            {
                return this._isVisibilityAlternateFact;
            }

            set
            {
                if (value == this._isVisibilityAlternateFact)
                {
                    return;
                }

                this._isVisibilityAlternateFact = value;
                RaisePropertyChanged("IsVisibilityAlternateFact");
            }
        }

        /// <summary>
        /// Returns of visibility 'Match Values'
        /// </summary>
        public bool IsVisibilityMatchValues
        {
            get
            {
                return this._isVisibilityMatchValues;
            }

            set
            {
                if (value == this._isVisibilityMatchValues)
                {
                    return;
                }

                this._isVisibilityMatchValues = value;
                RaisePropertyChanged("IsVisibilityMatchValues");
            }
        }

        /// <summary>
        /// Returns of visibility 'Criteria'
        /// </summary>
        public bool IsVisibilityCriteria
        {
            get
            {
                return this._isVisibilityCriteria;
            }

            set
            {
                if (value == this._isVisibilityCriteria)
                {
                    return;
                }

                this._isVisibilityCriteria = value;
                RaisePropertyChanged("IsVisibilityCriteria");
            }
        }

        /// <summary>
        /// Returns of enable 'Match Values'
        /// </summary>
        public bool IsEnableMatchValues
        {
            get
            {
                return this._isEnableMatchValues;
            }

            set
            {
                if (value == this._isEnableMatchValues)
                {
                    return;
                }

                this._isEnableMatchValues = value;
                RaisePropertyChanged("IsEnableMatchValues");
            }
        }

        /// <summary>
        /// Returns or modified close delegate method
        /// </summary>
        public Action CloseWindow { get; set; }

        /// <summary>
        /// Returns to or modified result delegate method
        /// </summary>
        public Action<bool> Result { get; internal set; }

        /// <summary>
        /// Created in the constructor with this dialog. Its Value is the typed text, and its
        /// errors, read through INotifyDataErrorInfo, block OK.
        /// </summary>
        public ValueViewModel ValueVM
        {
            get;
            set;
        }

        /// <summary>
        /// Returns to or modified 'OK' command
        /// </summary>
        public DelegateCommand OKCommand { get; set; }

        /// <summary>
        /// Returns to or modified 'Cancel' command
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Returns to or modified 'Help' command
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }

        private void OnUpdatedFilterOperations(object sender, FilterOperationsArgs e)
        {
            // A new collection replaces the old one, so the PropertyChanged below is what makes
            // the combo box rebind. The first entry, or null for an empty list, is selected before
            // that.
            this.FilterOperations = new ObservableCollection<FilterOperationViewModel>(
                from x in e.FilterOperationModels
                select new FilterOperationViewModel(x));

            this.SelectedFilterOperation = this.FilterOperations.FirstOrDefault<FilterOperationViewModel>();
            this.RaisePropertyChanged("FilterOperations");
        }

        private void OnUpadatedFilterCriteria(object sender, FilterCriteriaArgs e)
        {
            this.FilterCriteria = new ObservableCollection<FilterCriteriaViewModel>(
                from x in e.FilterCriteria
                select new FilterCriteriaViewModel(x));

            // Selecting the first criterion passes it to the model. An empty list gives null,
            // which hides the Criterion section through IsVisibilityCriteria.
            this.SelectedFilterCriteria = this.FilterCriteria.FirstOrDefault<FilterCriteriaViewModel>();
            this.IsVisibilityCriteria = this.SelectedFilterCriteria != null;
            this.RaisePropertyChanged("FilterCriteria");
        }

        private void OnUpdatedFilterList(object sender, FilterListEventArgs e)
        {
            this.Filters = new ObservableCollection<FactTypeViewModel>(
                from x in e.ListFilters
                select new FactTypeViewModel(x));

            // Selecting the first filter starts the next step of the chain through the
            // SelectedFilter setter.
            this.SelectedFilter = this.Filters.FirstOrDefault<FactTypeViewModel>();
            this.RaisePropertyChanged("Filters");
        }

        private void InitCommands()
        {
            // OK runs GenerateJSON only while OKButtonCanExecute returns true.
            this.OKCommand = new DelegateCommand(
                () =>
                {
                    GenerateJSON();
                }, r => this.OKButtonCanExecute());

            this.CancelCommand = new DelegateCommand(
                () =>
                {
                    this.CloseWindow();
                });

            this.HelpCommand = new DelegateCommand(
                () =>
                {
                    // Opens a fixed help topic in the help file that Utils.GetHelpFilePath
                    // locates.
                    HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "z_CS_Help\\filter_individual_by_criteria.htm");
                });
        }

        private bool OKButtonCanExecute()
        {
            // With no operation there is no OK, which also keeps GenerateJSON from reading a null
            // operation.
            if (this.SelectedFilterOperation == null)
            {
                return false;
            }

            // There are three ways to be ready: a visible, enabled text box with non-empty text; a
            // combo box, whose first item SourceValue preselects; or a visible but disabled text
            // box that needs no value. For example, an operation with the Text flag set, no
            // Combobox flag and Value "" gives false, false and false, so OK stays off.
            bool _valueCanExecute = this.SelectedFilterOperation.IsTextVisible
                 && this.SelectedFilterOperation.IsTextEnabled
                 && !string.IsNullOrEmpty(this.ValueVM.Value);

            bool _predefCanExuecute = this.SelectedFilterOperation.IsComboBoxVisible;

            bool _noValueCanExecute = this.SelectedFilterOperation.IsTextVisible
                && !this.SelectedFilterOperation.IsTextEnabled;

            // Any validation error in ValueVM disables OK, whichever case above matched.
            bool _validationErrorCanExecute = !((INotifyDataErrorInfo)this.ValueVM).HasErrors;

            return (_valueCanExecute || _predefCanExuecute || _noValueCanExecute) && _validationErrorCanExecute;
        }

        private void GenerateJSON()
        {
            // Null means the choice does not apply. The match-all choice is sent only when the
            // operation enabled match values through the Binary flag.
            bool? _matchAllvalue = null;
            if (this.IsEnableMatchValues)
            {
                _matchAllvalue = this.IsMatchAllValueChecked;
            }

            // Typed text is sent only when the text box is both shown and editable. Otherwise the
            // value is null unless a text combo item sets it below.
            string _value = null;
            if (this.SelectedFilterOperation.IsTextEnabled && this.SelectedFilterOperation.IsTextVisible)
            {
                _value = this.ValueVM.Value;
            }

            // -1 is passed when no numeric combo item applies.
            int _keyNumber = -1;
            if (this.SelectedFilterOperation.IsComboBoxVisible)
            {
                if (this.SelectedFilterOperation.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.ValueItem))
                {
                    // With ValueItem, the selected item is converted to its integer key.
                    // Convert.ToInt32 turns a null item into 0 and throws for items that cannot be
                    // converted.
                    _keyNumber = Convert.ToInt32(this.SelectedFilterOperation.SelectedItem);
                }

                if (this.SelectedFilterOperation.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.TextItem))
                {
                    // With TextItem, the item's text becomes the value. If both flags are set,
                    // both the key and the text are sent.
                    _value = this.SelectedFilterOperation.SelectedItem.ToString();
                }
            }

            // The criterion passed is the operation model's Criteria, not SelectedFilterCriteria.
            this.Model.GenerateJSON(_value, _matchAllvalue, this.SelectedFilterOperation.Model.Criteria, _keyNumber, this.IsAlternateFactChecked);

            // Result must be assigned before OK runs; true is reported before the window closes.
            this.Result(true);
            this.CloseWindow();
        }
    }
}
