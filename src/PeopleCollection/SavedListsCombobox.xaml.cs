/*
 * Defines a WPF user control with two boolean dependency properties, so both can be set, bound or
 * styled from XAML. The CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.PeopleCollection
{
    /// <summary>
    /// Interaction logic for SavedListsCombobox.xaml
    /// </summary>
    public partial class SavedListsCombobox : UserControl
    {
        /// <summary>
        /// Registered with a default of true, which applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty EnableFirstItemButtonProperty = DependencyProperty.Register("EnableFirstItemButton", typeof(bool), typeof(SavedListsCombobox), new PropertyMetadata(true));

        /// <summary>
        /// Registered with a default of false, which applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty EnableWinFormStyleProperty = DependencyProperty.Register("EnableWinFormStyle", typeof(bool), typeof(SavedListsCombobox), new PropertyMetadata(false));

        public bool EnableFirstItemButton
        {
            get
            {
                return (bool)GetValue(EnableFirstItemButtonProperty);
            }
            set
            {
                SetValue(EnableFirstItemButtonProperty, value);
            }
        }

        public bool EnableWinFormStyle
        {
            get
            {
                return (bool)GetValue(EnableWinFormStyleProperty);
            }
            set
            {
                SetValue(EnableWinFormStyleProperty, value);
            }
        }

        /// <summary>
        /// Loads the control's XAML markup. Until a value is set, both properties return their
        /// registered defaults.
        /// </summary>
        public SavedListsCombobox()
        {
            InitializeComponent();
        }
    }
}
