/*
 * Wraps a live collection of ValidationError objects and exposes a single Error string for
 * binding. It raises PropertyChanged when errors are added. The constructor seeds Error from all
 * current errors, and after that the change handler replaces it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public class ValidationErrorDecorator : INotifyPropertyChanged
    {
        private readonly ReadOnlyObservableCollection<ValidationError> validationErrors;

        /// <summary>
        /// The empty default handler lets the class raise the event without first checking for
        /// null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        public ValidationErrorDecorator(ReadOnlyObservableCollection<ValidationError> readOnlyObservableCollection)
        {
            validationErrors = readOnlyObservableCollection;
            ((System.Collections.Specialized.INotifyCollectionChanged)validationErrors).CollectionChanged += OnCollectionChanged;
            // The error contents are joined with no separator: errors "A" and "B" give "AB", and
            // an empty collection gives an empty string.
            Error = string.Join(string.Empty, validationErrors.Select(x => x.ErrorContent));
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only changes that add items update Error, and Error takes the content of the first
            // added item. For example, adding "Required" sets Error to "Required".
            if (e.NewItems?.Count > 0)
            {
                Error = (e.NewItems[0] as ValidationError)?.ErrorContent.ToString();
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Error)));
            }
        }

        public string Error { get; private set; }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
