/*
 * Contract for an indexable, enumerable set of brushes with checked and enabled states, raising
 * property change notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace FTM.UI.Common.ColorCoding
{
    public interface ICustomColorSelector : INotifyPropertyChanged, IEnumerable<Brush>
    {
        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }

        Brush this[int index] { get; set; }
    }
}
