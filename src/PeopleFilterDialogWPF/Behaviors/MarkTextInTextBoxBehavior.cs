/*
 * Shows hint text in the attached TextBox while the box is empty. It does this by writing MarkText
 * into the Text property itself and drawing it gray and italic. The state lives in one flag whose
 * setter switches the font. On Loaded, the hint is shown. Focus clears the text while the flag is
 * set. A key press, or typed text that is not the hint, turns the flag off. Losing focus with an
 * empty box writes the hint back. Because the hint is real text, anything bound to Text sees the
 * hint string.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public class MarkTextInTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Defaults to an empty string. The hint then writes no visible text, but the gray italic
        /// style still applies.
        /// </summary>
        public static readonly DependencyProperty MarkTextProperty = DependencyProperty.Register("MarkText", typeof(string), typeof(MarkTextInTextBoxBehavior), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Starts false, and OnLoaded sets it to true.
        /// </summary>
        private bool isMarkTextVisible;

        private bool IsMarkTextVisible
        {
            get { return this.isMarkTextVisible; }
            set
            {
                // Only a real change of state touches the font, so setting the same value twice
                // has no effect.
                if (value == this.isMarkTextVisible)
                {
                    return;
                }

                this.isMarkTextVisible = value;
                if (this.isMarkTextVisible)
                {
                    this.AssociatedObject.FontStyle = FontStyles.Italic;
                    this.AssociatedObject.Foreground = Brushes.Gray;
                }
                else
                {
                    // Leaving the hint state sets fixed values, black and normal. It does not
                    // restore whatever foreground or font style the box had before.
                    this.AssociatedObject.FontStyle = FontStyles.Normal;
                    this.AssociatedObject.Foreground = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Gets or sets the mark text.
        /// </summary>
        /// <value>The mark text.</value>
        public string MarkText
        {
            get { return (string)GetValue(MarkTextProperty); }
            set { SetValue(MarkTextProperty, value); }
        }

        protected override void OnDetaching()
        {
            // Removes the same five handlers that OnAttached adds.
            this.AssociatedObject.Loaded -= this.OnLoaded;
            this.AssociatedObject.TextChanged -= this.OnTextChanged;
            this.AssociatedObject.GotKeyboardFocus -= this.OnGotKeyboardFocus;
            this.AssociatedObject.LostKeyboardFocus -= this.OnLostKeyboardFocus;
            this.AssociatedObject.KeyDown -= this.OnKeyDown;
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.Loaded += this.OnLoaded;
            this.AssociatedObject.TextChanged += this.OnTextChanged;
            this.AssociatedObject.GotKeyboardFocus += this.OnGotKeyboardFocus;
            this.AssociatedObject.LostKeyboardFocus += this.OnLostKeyboardFocus;
            this.AssociatedObject.KeyDown += this.OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key turns the hint state off, even one that types nothing, such as Shift.
            if (this.IsMarkTextVisible)
            {
                this.IsMarkTextVisible = false;
            }
        }

        /// <summary>
        /// Clears the hint so the user starts typing into an empty box; the flag stays set until a
        /// key is pressed or text arrives.
        /// </summary>
        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.IsMarkTextVisible)
            {
                this.AssociatedObject.Text = string.Empty;
            }
        }

        /// <summary>
        /// Each Loaded event replaces whatever Text holds with MarkText, including text typed
        /// earlier.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.IsMarkTextVisible = true;
            this.AssociatedObject.Text = this.MarkText;
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The emptiness check runs first. For example, a user who deletes "abc" and tabs away
            // leaves an empty box, the flag becomes true, and the hint is written back. A box
            // still holding "abc" keeps its text.
            this.UpdateMarkTextByEmptyString();

            if (this.IsMarkTextVisible)
            {
                this.AssociatedObject.Text = this.MarkText;
            }
        }

        /// <summary>
        /// Setting the hint text itself is not empty, so this turns the hint style on when text is
        /// cleared, and off when other text arrives in the focused box without a key press.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateMarkTextByEmptyString();

            // The hint-state check also catches input that arrives without a key press while the
            // box has focus. For example, text set by a binding to "Smith" turns the hint state
            // off.
            if (this.AssociatedObject.IsKeyboardFocused && !string.IsNullOrEmpty(this.AssociatedObject.Text) && this.AssociatedObject.Text != this.MarkText)
            {
                this.IsMarkTextVisible = false;
            }
        }

        /// <summary>
        /// This only sets the flag for null or empty text. It never writes the hint; the caller
        /// decides whether to do that.
        /// </summary>
        private void UpdateMarkTextByEmptyString()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                this.IsMarkTextVisible = true;
            }
        }
    }
}
