/*
 * Code-behind for a templated control that edits a filter's name and shows its included count,
 * colour and view mode. When the control loads, it looks up the template's "EditText" text box,
 * gives it keyboard focus and watches its text. Each text change recomputes IsValid.
 * SelectNameAtStart, if set, selects the whole name once loading finishes. All state lives in
 * dependency properties, so bindings can read and set it.
 */
using MyFamily.Shared.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
    public class FilterDetailControl : Control
    {

        public FilterDetailControl()
        {
            // The template part only exists once the template is applied, so the text box lookup
            // waits for Loaded rather than running in the constructor.
            this.Loaded += FilterDetailControl_Loaded;
        }

        private void FilterDetailControl_Loaded(object sender, RoutedEventArgs e)
        {
            // FindName returns null if the template has no part named "EditText"; the null checks
            // below then skip focus, validation and selection.
            TextBox EditText = Template.FindName("EditText", this) as TextBox;
            if (EditText != null)
            {
                Keyboard.Focus(EditText);
                EditText.TextChanged += EditText_TextChanged;
            }

            if (SelectNameAtStart)
            {
                // SelectAll is queued on the dispatcher rather than run inside the Loaded handler,
                // so it happens after the work already queued for this load.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    EditText?.SelectAll();
                }));
            }
        }

        /// <summary>
        /// Binds two-way by default, so a plain binding in XAML writes the edited name back to its
        /// source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty FilterNameProperty = DependencyProperty.Register("FilterName", typeof(String), typeof(FilterDetailControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public String FilterName
        {
            get { return (String)GetValue(FilterNameProperty); }
            set { SetValue(FilterNameProperty, value); }
        }

        public static readonly DependencyProperty IncludedCountProperty = DependencyProperty.Register("IncludedCount", typeof(int), typeof(FilterDetailControl));

        public int IncludedCount
        {
            get { return (int)GetValue(IncludedCountProperty); }
            set { SetValue(IncludedCountProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(SingleColors), typeof(FilterDetailControl));

        public SingleColors Color
        {
            get { return (SingleColors)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// The registered name is "IsFullView", not the field's name; bindings and styles must use
        /// "IsFullView". It defaults to true.
        /// </summary>
        public static readonly DependencyProperty FullViewProperty = DependencyProperty.Register("IsFullView", typeof(bool), typeof(FilterDetailControl), new PropertyMetadata(true));

        public bool IsFullView
        {
            get { return (bool)GetValue(FullViewProperty); }
            set { SetValue(FullViewProperty, value); }
        }

        /// <summary>
        /// Defaults to true and changes only on a text change, so a freshly loaded control counts
        /// as valid until the user edits.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(FilterDetailControl), new PropertyMetadata(true));

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Empty or whitespace-only text, for example "   ", makes IsValid false; any visible
            // character makes it true.
            IsValid = !string.IsNullOrWhiteSpace(textBox.Text);
        }

        /// <summary>
        /// Defaults to false, so the name is only pre-selected when this is set before the control
        /// loads.
        /// </summary>
        public static readonly DependencyProperty SelectNameAtStartProperty = DependencyProperty.Register("SelectNameAtStart", typeof(bool), typeof(FilterDetailControl), new PropertyMetadata(false));

        public bool SelectNameAtStart
        {
            get { return (bool)GetValue(SelectNameAtStartProperty); }
            set { SetValue(SelectNameAtStartProperty, value); }
        }
    }
}
