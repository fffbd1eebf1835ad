/*
 * A WPF content control that shows one e-mail address inside an EmailAddressesInput and switches
 * between a read-mode and an edit-mode data template as IsEditMode changes. IsEditMode is bound
 * two-way to the view-model content, so a change from either side reaches SetContentTemplate
 * through OnIsEditModeChanged. SetContentTemplate applies the matching template and visual state;
 * in edit mode it also tells the parent and focuses the inner TextBox. The item follows the
 * parent's selection by subscribing to its SelectionChanged once loaded and unsubscribing when
 * re-parented. Mouse handlers select the item, open edit mode on a left double-click, and move
 * hover and pressed states through GoToState.
 */
using FTM.UI.Common.Tools;
using FTM.UI.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
    public class EmailAddressItem : ContentControl
    {
        public static readonly DependencyProperty ReadModeTemplateProperty;
        public static readonly DependencyProperty EditModeTemplateProperty;
        public static readonly DependencyProperty IsEditModeProperty;
        /// <summary>
        /// Name of the last state passed to GoToState; the mouse move and wheel handlers compare
        /// against it so they can skip a state the item is already in.
        /// </summary>
        private string _currentCommonState;
        /// <summary>
        /// Cache for the nearest EmailAddressesInput ancestor, filled lazily by ParentSelector and
        /// cleared when the visual parent changes.
        /// </summary>
        private EmailAddressesInput _parentSelector;
        private Binding _isEditModeBinding;

        public DataTemplate ReadModeTemplate
        {
            get { return (DataTemplate)GetValue(ReadModeTemplateProperty); }
            set { SetValue(ReadModeTemplateProperty, value); }
        }

        public DataTemplate EditModeTemplate
        {
            get { return (DataTemplate)GetValue(EditModeTemplateProperty); }
            set { SetValue(EditModeTemplateProperty, value); }
        }

        static EmailAddressItem()
        {
            ReadModeTemplateProperty = DependencyProperty.Register("ReadModeTemplate", typeof(DataTemplate), typeof(EmailAddressItem), new PropertyMetadata(null));
            EditModeTemplateProperty = DependencyProperty.Register("EditModeTemplate", typeof(DataTemplate), typeof(EmailAddressItem), new PropertyMetadata(null));
            // Only IsEditMode has a change callback; new template values take effect the next time
            // SetContentTemplate runs.
            IsEditModeProperty = DependencyProperty.Register("IsEditMode", typeof(bool), typeof(EmailAddressItem), new PropertyMetadata(false, OnIsEditModeChanged));

            // Makes WPF look up the default style keyed by this type, which supplies the visual
            // states GoToState names.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EmailAddressItem), new FrameworkPropertyMetadata(typeof(EmailAddressItem)));
        }

        private static void OnIsEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contentControl = d as EmailAddressItem;
            if (contentControl == null)
                return;

            contentControl.SetContentTemplate((bool)e.NewValue);
        }

        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        private EmailAddressesInput ParentSelector
        {
            get
            {
                // The lookup repeats on every access while the cache is null, so an access made
                // before the item is in a tree is retried later.
                if (_parentSelector == null)
                {
                    _parentSelector = this.FindVisualParent<EmailAddressesInput>();
                }
                return _parentSelector;
            }
        }

        public EmailAddressItem()
        {
            Loaded += (s, a) =>
                          {
                              // Subscribing in Loaded rather than in the constructor lets
                              // FindVisualParent walk a visual tree that now exists.
                              this.ParentSelector.SelectionChanged += OnParentSelectionChanged;

                          };
            // The binding is kept in a field. Each new view-model content gets a fresh binding with
            // it as Source, so IsEditMode stays two-way with whatever model is shown.
            _isEditModeBinding = new Binding("IsEditMode") { Mode = BindingMode.TwoWay };
        }

        /// <summary>
        /// Always enters Selected and leaves edit mode; the flag only decides whether the item
        /// scrolls into view.
        /// </summary>
        internal void SetSelectedState(bool state)
        {
            this.GoToState(EmailItemState.Selected);
            if (IsEditMode)
            {
                IsEditMode = false;
            }
            if (state)
            {
                this.BringIntoView();
            }
        }

        private void OnParentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both branches can run for one event; each acts only when this item's DataContext is
            // among the removed or added items.
            if (e.RemovedItems != null && e.RemovedItems.Contains(this.DataContext))
            {
                this.GoToState(EmailItemState.Unselected);
                this.GoToState(EmailItemState.ReadMode);
                if (IsEditMode)
                {
                    IsEditMode = false;
                }
                // Runs even when IsEditMode was already false, where no property change would fire
                // the callback to refresh the read template.
                SetContentTemplate(this.IsEditMode);
            }

            if (e.AddedItems != null && e.AddedItems.Contains(this.DataContext))
            {
                this.GoToState(EmailItemState.Selected);
                this.BringIntoView();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Applies the template for the current IsEditMode value once the control template
            // exists.
            SetContentTemplate(this.IsEditMode);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // While the parent disallows selection changes, a click on a non-editing item is
            // marked handled and does nothing.
            if (!IsEditMode && !this._parentSelector.CanChangeSelection)
            {
                e.Handled = true;
                return;
            }
            if (MouseButtonState.Pressed == e.RightButton ||
               (MouseButtonState.Pressed == e.LeftButton))
            {
                _parentSelector.SelectedItem = this.DataContext;
                this.GoToState(EmailItemState.Selected);
                if ((e.ClickCount == 2) && (MouseButtonState.Pressed == e.LeftButton))
                {
                    // Queued on the dispatcher so edit mode starts after the current mouse-down
                    // handling, including the selection change above, has finished.
                    this.Dispatcher.InvokeAsync(delegate { return IsEditMode = true; });
                }
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!IsEditMode && !this._parentSelector.CanChangeSelection)
            {
                e.Handled = true;
                return;
            }
            // With the left button released the pointer is still over the item, so it returns to
            // MouseOver.
            if (MouseButtonState.Pressed != e.LeftButton)
            {
                this.GoToState(EmailItemState.MouseOver);
            }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // A null old parent means a first attach, with no subscription to remove yet.
            if (oldParent == null)
                return;

            ParentSelector.SelectionChanged -= OnParentSelectionChanged;
            // Clearing the cache makes the next ParentSelector access look up the new ancestor.
            _parentSelector = null;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            try
            {
                // Content that is not an email view model leaves the existing binding in place.
                if (!(newContent is IEmailAddressViewModel))
                    return;

                // For example, switching content from model A to model B rebinds IsEditMode to B,
                // and edits no longer write to A.
                _isEditModeBinding = new Binding("IsEditMode") { Mode = BindingMode.TwoWay, Source = newContent };
                this.SetBinding(IsEditModeProperty, _isEditModeBinding);
            }
            catch
            {
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moving while in Pressed drops back to Normal.
            if (EmailItemState.Pressed == this._currentCommonState)
                this.GoToState(EmailItemState.Normal);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (EmailItemState.MouseOver != this._currentCommonState)
                this.GoToState(EmailItemState.MouseOver);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (MouseButtonState.Pressed != e.LeftButton)
                this.GoToState(EmailItemState.MouseOver);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // A disabled item keeps its current state when the pointer leaves.
            if (this.IsEnabled)
                this.GoToState(EmailItemState.Normal);
        }

        private void GoToState(string state, bool useTansition = false)
        {
            this._currentCommonState = state;
            // Transitions are off by default, so states switch without animation.
            VisualStateManager.GoToState(this, this._currentCommonState, useTansition);
        }

        /// <summary>
        /// These strings must match the VisualState names declared in the control's style.
        /// </summary>
        private static class EmailItemState
        {
            public const string Normal = "Normal";
            public const string MouseOver = "MouseOver";
            public const string Pressed = "Pressed";
            public const string Disabled = "Disabled";
            public const string Selected = "Selected";
            public const string Unselected = "Unselected";
            public const string EditMode = "EditMode";
            public const string ReadMode = "ReadMode";
            public const string CommonStates = "CommonStates";
        }

        private void SetContentTemplate(bool isEditMode)
        {
            if (isEditMode)
            {
                // With no parent found, edit mode is not applied and the current template stays.
                if (ParentSelector == null)
                    return;
                ParentSelector.GoToEditMode(this);
                this.ContentTemplate = EditModeTemplate;
                this.GoToState(EmailItemState.EditMode);

                // ApplyTemplate forces the presenter to build the edit template now, so the
                // TextBox exists to be selected and focused in this same call.
                var cp = this.FirstChildOfType<ContentPresenter>();
                if (cp != null)
                {
                    cp.ApplyTemplate();
                    var tb = cp.FirstChildOfType<TextBox>();
                    tb?.SelectAll();
                    tb?.Focus();
                }
            }
            else
            {
                this.ContentTemplate = ReadModeTemplate;
                this.GoToState(EmailItemState.ReadMode);
                if (this.IsLoaded)
                {
                    // Focus comes back to the item only when the parent already holds keyboard
                    // focus and this item is selected, so leaving edit mode does not pull focus
                    // from elsewhere.
                    if (this._parentSelector.IsKeyboardFocusWithin && ParentSelector.SelectedItem == this.DataContext)
                    {
                        this.Focus();
                        this.BringIntoView();
                    }
                }
            }
        }
    }
}
