using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    /// <summary>
    /// View model class for FilterOperations. This class represents the filter operation  like 'number', 'predefined value', etc...
    /// </summary>
    public class FilterOperationViewModel : PeopleFilterViewModelBase<IFilterCriteria>
    {
        /// <summary>
        /// Class constructor. Initialize a model field
        /// </summary>
        public FilterOperationViewModel(IFilterCriteria model)
            : base(model)
        {
        }

        /// <summary>
        /// Return the item text in "operation" combo box
        /// </summary>
        public string Name
        {
            get
            {
                return this.Model.Name;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the text box is enabled
        /// </summary>
        public bool IsTextEnabled
        {
            get
            {
                return this.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.Text);
            }
        }

        /// <summary>
        /// Returns a value indicating whether is possible to set the relative operators
        /// </summary>
        public bool IsRelativeOperatorsEnabled
        {
            get
            {
                return this.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.Binary);
            }
        }

        /// <summary>
        /// Returns a value indicating whether the combobox is visible
        /// </summary>
        public bool IsComboBoxVisible
        {
            get
            {
                return this.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.Combobox);
            }
        }

        /// <summary>
        /// Returns a value indicating whether the textbox is visible
        /// </summary>
        public bool IsTextVisible
        {
            get
            {
                // The text box and the combo box exclude each other: the text box is visible
                // exactly when the combo box is not.
                return !this.IsComboBoxVisible;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the textbox value
        /// </summary>
        public bool IsTextValue
        {
            get
            {
                // This holds when neither the DateItem nor the NumberItem flag is set.
                return !this.IsDateValue && !this.IsNumberValue;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the data format is in
        /// calendar format
        /// </summary>
        public bool IsDateValue
        {
            get
            {
                return this.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.DateItem);
            }
        }

        /// <summary>
        /// Returns a value indicating whether the value is numeric
        /// </summary>
        public bool IsNumberValue
        {
            get
            {
                return this.Model.Options.IsFlagSet<EnableOptions>(EnableOptions.NumberItem);
            }
        }

        /// <summary>
        /// Returns the options predefined value
        /// </summary>
        public IReadOnlyList<object> SourceValue
        {
            get
            {
                // Reading this property also resets SelectedItem to the first predefined value, or
                // to null when there is no list. Every binding refresh therefore discards the
                // user's earlier pick.
                this.SelectedItem = this.Model.PredefList?.FirstOrDefault<object>();
                RaisePropertyChanged("SelectedItem");
                return this.Model.PredefList;
            }
        }

        /// <summary>
        /// Returns the selected object of list combo box
        /// </summary>
        public object SelectedItem { get; set; }
    }
}
