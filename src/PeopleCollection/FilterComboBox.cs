/*
 * Provides a ComboBox that carries three sets of command, label and enabled flag, plus a
 * WinForms-style flag and a disabled brush, all as dependency properties that styles and bindings
 * can set. Within this class only DisableBrush is read, and only by OnApplyTemplate. When the
 * template is applied, that method finds the template's editable text box part and gives it a
 * style from this control's own Style resources. It then binds the background of the text box's
 * parent to DisableBrush, so changing DisableBrush repaints the area around the editable text.
 */
namespace FTM.UI.Common.PeopleCollection
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    using FTM.Shared;

    public class FilterComboBox : ComboBox
    {

        /// <summary>
        /// Each button has three properties: a command, a label and an enabled flag. The command
        /// has no default value, so it stays null until it is set.
        /// </summary>
        public static readonly DependencyProperty ButtonCommand1Property =
            DependencyProperty.Register("ButtonCommand1", typeof(RelayCommand), typeof(FilterComboBox));

        /// <summary>
        /// All three labels default to the same text, and all three enabled flags default to true,
        /// so a button shows that label and is enabled unless the style or a binding changes them.
        /// </summary>
        public static readonly DependencyProperty ButtonName1Property =
            DependencyProperty.Register(
                "ButtonName1",
                typeof(string),
                typeof(FilterComboBox),
                new PropertyMetadata("Edit Group..."));

        public static readonly DependencyProperty EnableButton1Property =
            DependencyProperty.Register(
                "EnableButton1",
                typeof(bool),
                typeof(FilterComboBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ButtonCommand2Property =
            DependencyProperty.Register("ButtonCommand2", typeof(RelayCommand), typeof(FilterComboBox));

        public static readonly DependencyProperty ButtonName2Property =
            DependencyProperty.Register(
                "ButtonName2",
                typeof(string),
                typeof(FilterComboBox),
                new PropertyMetadata("Edit Group..."));

        public static readonly DependencyProperty EnableButton2Property =
            DependencyProperty.Register(
                "EnableButton2",
                typeof(bool),
                typeof(FilterComboBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ButtonCommand3Property =
            DependencyProperty.Register("ButtonCommand3", typeof(RelayCommand), typeof(FilterComboBox));

        public static readonly DependencyProperty ButtonName3Property =
           DependencyProperty.Register(
                "ButtonName3",
                typeof(string),
                typeof(FilterComboBox),
                new PropertyMetadata("Edit Group..."));

        public static readonly DependencyProperty EnableButton3Property =
            DependencyProperty.Register(
                "EnableButton3",
                typeof(bool),
                typeof(FilterComboBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty EnableWinFormStyleProperty =
            DependencyProperty.Register(
                "EnableWinFormStyle",
                typeof(bool),
                typeof(FilterComboBox),
                new PropertyMetadata(false));

        /// <summary>
        /// The gray brush at half opacity is created once, at registration, and every instance that
        /// does not set its own DisableBrush uses that one brush.
        /// </summary>
        public static readonly DependencyProperty DisableBrushProperty =
            DependencyProperty.Register(
                "DisableBrush",
                typeof(Brush),
                typeof(FilterComboBox),
                new PropertyMetadata(new SolidColorBrush(Colors.Gray) { Opacity = 0.5 }));

        public RelayCommand ButtonCommand1
        {
            get { return (RelayCommand)GetValue(ButtonCommand1Property); }
            set { SetValue(ButtonCommand1Property, value); }
        }

        public string ButtonName1
        {
            get { return (string)GetValue(ButtonName1Property); }
            set { SetValue(ButtonName1Property, value); }
        }

        public bool EnableButton1
        {
            get { return (bool)GetValue(EnableButton1Property); }
            set { SetValue(EnableButton1Property, value); }
        }

        public RelayCommand ButtonCommand2
        {
            get { return (RelayCommand)GetValue(ButtonCommand2Property); }
            set { SetValue(ButtonCommand2Property, value); }
        }

        public string ButtonName2
        {
            get { return (string)GetValue(ButtonName2Property); }
            set { SetValue(ButtonName2Property, value); }
        }

        public bool EnableButton2
        {
            get { return (bool)GetValue(EnableButton2Property); }
            set { SetValue(EnableButton2Property, value); }
        }

        public RelayCommand ButtonCommand3
        {
            get { return (RelayCommand)GetValue(ButtonCommand3Property); }
            set { SetValue(ButtonCommand3Property, value); }
        }

        public string ButtonName3
        {
            get { return (string)GetValue(ButtonName3Property); }
            set { SetValue(ButtonName3Property, value); }
        }

        public bool EnableButton3
        {
            get { return (bool)GetValue(EnableButton3Property); }
            set { SetValue(EnableButton3Property, value); }
        }

        public bool EnableWinFormStyle
        {
            get { return (bool)GetValue(EnableWinFormStyleProperty); }
            set { SetValue(EnableWinFormStyleProperty, value); }
        }

        public Brush DisableBrush
        {
            get { return (Brush)GetValue(DisableBrushProperty); }
            set { SetValue(DisableBrushProperty, value); }
        }

        /// <summary>
        /// Styles the editable part and binds its surroundings before the base class handles the
        /// template. If the template has no text box part, only the base call runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // FindName returns null when the template has no element of this name, for example a
            // template without an editable text box; the type check below then skips the styling.
            object editablePart = this.Template.FindName("PART_EditableTextBox", this);
            if (editablePart != null && editablePart is TextBox)
            {
                (editablePart as TextBox).Style = this.Style.Resources["EditableTextBoxStyle"] as Style;
                TextBox comboBase = editablePart as TextBox;
                // Source is set to this control, so the path resolves to this control's
                // DisableBrush and not to anything on the DataContext.
                Binding binding = new Binding("DisableBrush");
                // With TwoWay, a new background written to the parent element would flow back into
                // DisableBrush.
                binding.Mode = BindingMode.TwoWay;
                binding.Source = this;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                // The target is the text box's Parent, not the text box itself, so the brush
                // paints the element that holds the editable area. BackgroundProperty here is the
                // Control identifier this class inherits.
                BindingOperations.SetBinding(comboBase.Parent, BackgroundProperty, binding);
            }

            base.OnApplyTemplate();
        }
    }
}
