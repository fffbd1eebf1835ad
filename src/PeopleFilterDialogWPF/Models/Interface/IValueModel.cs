/*
 * Filter value holder with typed DateValue and NumberValue, two Validate methods taking raw text,
 * and an ErrorsChanged validation event.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using MyFamily.Shared.Interfaces;
using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IValueModel
    {
        IDate DateValue { get; }
        int NumberValue { get; }

        event EventHandler<ValidateDataErrorsChangedEventArgs> ErrorsChanged;

        void ValidateNumberValue(string value);
        void ValidateDateValue(string value);
    }
}
