/*
 * Holds the text typed as a filter value in a FilterByCriteriaViewModel and checks it, through a
 * ValueModel, as a date or a number, depending on the parent's selected operation. The Value
 * setter starts model validation, the model's ErrorsChanged event updates the error dictionary and
 * HasErrors, and the parent's OK command is re-queried. Plain-text operations skip validation and
 * re-query OK directly. Errors reach bindings through INotifyDataErrorInfo.
 */
using System.Collections;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using System.Collections.Generic;
using System.ComponentModel;
using FTM.UI.Common.PeopleFilterDialogWPF.Models;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class ValueViewModel : PeopleFilterViewModelBase<IValueModel>, INotifyDataErrorInfo 
    {
        private FilterByCriteriaViewModel viewModel;
        private string val;
        /// <summary>
        /// Errors keyed by property name, each holding one message.
        /// </summary>
        private Dictionary<string, IEnumerable<string>> _validationErrors;
        /// <summary>
        /// Kept apart from the dictionary so HasErrors can be true with no stored message, as
        /// UpdateValueDataErrorInfo sets it for date operations.
        /// </summary>
        private bool hasErrors;

        public ValueViewModel(FilterByCriteriaViewModel parentViewModel)
            : base(new ValueModel())
        {
            viewModel = parentViewModel;
            Model.ErrorsChanged += OnModelErrorsChanged;
            _validationErrors = new Dictionary<string, IEnumerable<string>>();
        }

        public IDate DateValue => Model.DateValue;

        public int NumberValue
        {
            get { return Model.NumberValue; }
        }

        public string Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                // A null value is stored but neither validated nor used to re-query OK.
                if (val == null)
                {
                    return;
                }
                if (IsDateValidation)
                {
                    Model.ValidateDateValue(val);
                    return;
                }
                if (IsNumberValidation)
                {
                    Model.ValidateNumberValue(val);
                    return;
                }
                viewModel.OKCommand.RaiseCanExecuteChanged();
            }
        }

        private bool IsDateValidation => viewModel.SelectedFilterOperation?.IsDateValue == true;

        private bool IsNumberValidation => viewModel.SelectedFilterOperation?.IsNumberValue == true;

        private void OnModelErrorsChanged(object sender, ValidateDataErrorsChangedEventArgs e)
        {
            // Results for a value that is no longer the current text are ignored.
            if (!e.Value.Equals(Value)) return;
            var property = e.PropertyName;

            // An empty message clears that property's error; any other message replaces it.
            if (string.IsNullOrEmpty(e.ErrorMessage))
            {
                if (_validationErrors.ContainsKey(property))
                {
                    _validationErrors.Remove(property);
                }
                hasErrors = false;
            }
            else
            {
                if (_validationErrors.ContainsKey(property))
                {
                    _validationErrors[property] = new List<string> { e.ErrorMessage };
                    hasErrors = true;
                }
                else {
                    _validationErrors.Add(property, new List<string> { e.ErrorMessage });
                    hasErrors = true;
                }
            }
            OnErrorsChanged(property);
            viewModel.OKCommand.RaiseCanExecuteChanged();
        }
        #region Implementation of the INotifyDataErrorInfo and INotifyPropertyChanged interfaces
        /// <summary>
        /// Starts with an empty handler so raising it never meets a null delegate.
        /// </summary>
        public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged = (a, b) => { };

        /// <summary>
        /// Revalidates after the operation changes: clears errors, treats a date operation as
        /// invalid until the model reports, then runs the setter again with the same text. Example:
        /// switching from a number to a date operation with text 12 sets hasErrors true and calls
        /// ValidateDateValue with 12.
        /// </summary>
        internal void UpdateValueDataErrorInfo()
        {
            _validationErrors.Clear();
            hasErrors = IsDateValidation;
            Value = val;
            OnErrorsChanged(nameof(Value));
        }

        private void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public bool HasErrors => hasErrors || _validationErrors.Count > 0; 

        /// <summary>
        /// A null or empty name, or a name with no errors, gives an empty list.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return new List<string>();
            }
            return _validationErrors[propertyName];
        }
        #endregion
    }
}
