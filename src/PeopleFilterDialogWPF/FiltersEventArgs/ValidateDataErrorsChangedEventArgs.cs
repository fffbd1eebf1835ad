/*
 * Error-change event data that carries the property name, the value and an optional message.
 * HasError is derived from the message: it is true only when errorMessage is neither null nor
 * empty.
 */
using System.ComponentModel;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class ValidateDataErrorsChangedEventArgs : DataErrorsChangedEventArgs
    {
        public string Value { get; protected set; }

        public string ErrorMessage { get; protected set; }

        public bool HasError { get; protected set; }

        public ValidateDataErrorsChangedEventArgs(string propertyName, string value, string errorMessage = null) : base(propertyName)
        {
            Value = value;
            ErrorMessage = errorMessage;
            // For example, a message of "" gives false, the same as a null message.
            HasError = !string.IsNullOrEmpty(errorMessage);
        }
    }
}
