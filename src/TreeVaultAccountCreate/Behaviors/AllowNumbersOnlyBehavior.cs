/*
 * Attached property that, once set on a UIElement, routes that element's typed text through a
 * filter so only digit characters get through.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.Behaviors
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class AllowNumbersOnlyBehavior
    {
        public static readonly DependencyProperty IsAllowingNumbersOnlyProperty = DependencyProperty.RegisterAttached("IsAllowingNumbersOnly", typeof(bool), typeof(AllowNumbersOnlyBehavior), new PropertyMetadata(false, PropertyChanged));

        public static bool GetIsAllowingNumbersOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAllowingNumbersOnlyProperty);
        }
        public static void SetIsAllowingNumbersOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAllowingNumbersOnlyProperty, value);
        }

        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement uiElement))
            {
                return;
            }

            // The subscription is made in the change callback. Targets that are not UIElements
            // were skipped above.
            uiElement.PreviewTextInput += PreviewTextInput;
        }

        private static void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the whole composition as handled, and so drops it, if any character is not a
            // digit. char.IsDigit also accepts Unicode decimal digits from other scripts.
            e.Handled = e.Text.Any(c => !char.IsDigit(c));
        }
    }
}
