/*
 * A WPF control that lets the user pick one of four preset quad colour groups, clear the choice,
 * or switch to a custom set of four colours held by a view model. Each preset radio button is
 * tagged with its QuadColors value. Clicks update the GroupQuadColor dependency property, and its
 * change callback keeps the radio buttons and HasAnySelected in step. Choices go out through
 * QuadGroupColorSelected as a list of nullable colours, or null when cleared. InitializeQuadColor
 * and the Loaded handler detach the view model's PropertyChanged handler while they set state, so
 * their changes raise no selection event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.Shared.Controls;
using FTM.UI.Common.ColorCoding;
using MyFamily.Shared.Data;

namespace FTM.UI.Common {
    /// <summary>
    /// Interaction logic for QuadGroupColorSelector.xaml
    /// </summary>
    public partial class QuadGroupColorSelector
    {
        #region Public Constant/ReadOnly Fields

        /// <summary>
        /// Short aliases for the four presets, so the sixteen brush getters below read as quad plus
        /// colour index.
        /// </summary>
        private const QuadColors quad1 = QuadColors.Quad1;
        private const QuadColors quad2 = QuadColors.Quad2;
        private const QuadColors quad3 = QuadColors.Quad3;
        private const QuadColors quad4 = QuadColors.Quad4;

        /// <summary>
        /// Maps each preset to its radio button. It is assigned only after InitializeComponent, so
        /// GetGroupQuadColorButton returns null for any GroupQuadColor change that arrives before
        /// that.
        /// </summary>
        private readonly Dictionary<QuadColors, RadioButton> _groupQuadColorRadioButtons;
        // Using a DependencyProperty as the backing store for HasAnySelected.  This enables animation, styling, binding, etc.
        private static readonly DependencyPropertyKey HasAnySelectedPropertyKey = DependencyProperty.RegisterReadOnly("HasAnySelected", typeof(bool), typeof(QuadGroupColorSelector), new PropertyMetadata(false));
        // Using a DependencyProperty as the backing store for HasAnySelected.  This enables animation, styling, binding, etc.
        public static readonly DependencyProperty HasAnySelectedProperty = HasAnySelectedPropertyKey.DependencyProperty;

        // Using a DependencyProperty as the backing store for Header.  This enables animation, styling, binding, etc.
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof (string), typeof (QuadGroupColorSelector));

        // Using a DependencyProperty as the backing store for GroupQuadColor.  This enables animation, styling, binding, etc.
        public static readonly DependencyProperty GroupQuadColorProperty = DependencyProperty.Register("GroupQuadColor", typeof(QuadColors), typeof(QuadGroupColorSelector), new PropertyMetadata(QuadColors.None, OnGroupQuadColorPropertyChanged)); 

        #endregion

        #region Public Events

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check even with no
        /// subscribers.
        /// </summary>
        public event System.Action<IList<System.Drawing.Color?>> QuadGroupColorSelected = (colors) => { };

        #endregion

        #region Constructors

        public QuadGroupColorSelector()
        {
            // Must run first: the named radio buttons and the custom selector only exist after the
            // XAML is loaded.
            InitializeComponent();
            _groupQuadColorRadioButtons = new Dictionary<QuadColors, RadioButton>
                                              {
                                                  { QuadColors.Quad1, groupColorOption1 },
                                                  { QuadColors.Quad2, groupColorOption2 },
                                                  { QuadColors.Quad3, groupColorOption3 },
                                                  { QuadColors.Quad4, groupColorOption4 }
                                              };
            // Each Tag holds the QuadColors value that GroupColorButton_Click reads back from the
            // sender. The clear button carries None.
            ClearColorRadioButton.Tag = QuadColors.None;
            foreach (var btn in _groupQuadColorRadioButtons)
            {
                var quadColor = btn.Key;
                btn.Value.Tag = quadColor;
            }
            // The view model is both the custom selector's DataContext and the indexable,
            // enumerable set of four brushes read by CustomColors and the event code. The custom
            // selector starts collapsed.
            CustomColorSelectorContext = new ColorSelectorVm(FTM.Shared.CustomColorSelectorType.QuadGroupColorSelector);
            CustomColorSelector.DataContext = CustomColorSelectorContext;
            CustomColorSelector.Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the has any selected.
        /// </summary>
        /// <value>The has any selected.</value>
        public bool HasAnySelected
        {
            // HasAnySelectedPropertyKey.DependencyProperty is the same object as the public
            // HasAnySelectedProperty field.
            get { return (bool)GetValue(HasAnySelectedPropertyKey.DependencyProperty); }
            private set { SetValue(HasAnySelectedPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Quad 1 Colors Property
        /// </summary>
        /// <value>The quad1 color1.</value>
        public Brush Quad1Color1
        {
            get { return GetQuadColorBrush(quad1, 0); }
        }

        /// <summary>
        /// Quad 1 Colors Property
        /// </summary>
        /// <value>The quad1 color2.</value>
        public Brush Quad1Color2
        {
            get { return GetQuadColorBrush(quad1, 1); }
        }

        /// <summary>
        /// Quad 1 Colors Property
        /// </summary>
        /// <value>The quad1 color3.</value>
        public Brush Quad1Color3
        {
            get { return GetQuadColorBrush(quad1, 2); }
        }

        /// <summary>
        /// Quad 1 Colors Property
        /// </summary>
        /// <value>The quad1 color4.</value>
        public Brush Quad1Color4
        {
            get { return GetQuadColorBrush(quad1, 3); }
        }

        /// <summary>
        /// Quad 2 Colors Property
        /// </summary>
        /// <value>The quad2 color1.</value>
        public Brush Quad2Color1
        {
            get { return GetQuadColorBrush(quad2, 0); }
        }

        /// <summary>
        /// Quad 2 Colors Property
        /// </summary>
        /// <value>The quad2 color2.</value>
        public Brush Quad2Color2
        {
            get { return GetQuadColorBrush(quad2, 1); }
        }

        /// <summary>
        /// Quad 2 Colors Property
        /// </summary>
        /// <value>The quad2 color3.</value>
        public Brush Quad2Color3
        {
            get { return GetQuadColorBrush(quad2, 2); }
        }

        /// <summary>
        /// Quad 2 Colors Property
        /// </summary>
        /// <value>The quad2 color4.</value>
        public Brush Quad2Color4
        {
            get { return GetQuadColorBrush(quad2, 3); }
        }

        /// <summary>
        /// Quad 3 Colors Property
        /// </summary>
        /// <value>The quad3 color1.</value>
        public Brush Quad3Color1 
        {
            get { return GetQuadColorBrush(quad3, 0); }
        }

        /// <summary>
        /// Quad 3 Colors Property
        /// </summary>
        /// <value>The quad3 color2.</value>
        public Brush Quad3Color2
        {
            get { return GetQuadColorBrush(quad3, 1); }
        }

        /// <summary>
        /// Quad 3 Colors Property
        /// </summary>
        /// <value>The quad3 color3.</value>
        public Brush Quad3Color3
        {
            get { return GetQuadColorBrush(quad3, 2); }
        }

        /// <summary>
        /// Quad 3 Colors Property
        /// </summary>
        /// <value>The quad3 color4.</value>
        public Brush Quad3Color4
        {
            get { return GetQuadColorBrush(quad3, 3); }
        }

        /// <summary>
        /// Quad 4 Colors Property
        /// </summary>
        /// <value>The quad4 color1.</value>
        public Brush Quad4Color1
        {
            get { return GetQuadColorBrush(quad4, 0); }
        }

        /// <summary>
        /// Quad 4 Colors Property
        /// </summary>
        /// <value>The quad4 color2.</value>
        public Brush Quad4Color2
        {
            get { return GetQuadColorBrush(quad4, 1); }
        }

        /// <summary>
        /// Quad 4 Colors Property
        /// </summary>
        /// <value>The quad4 color3.</value>
        public Brush Quad4Color3
        {
            get { return GetQuadColorBrush(quad4, 2); }
        }

        /// <summary>
        /// Quad 4 Colors Property
        /// </summary>
        /// <value>The quad4 color4.</value>
        public Brush Quad4Color4
        {
            get { return GetQuadColorBrush(quad4, 3); }
        }

        /// <summary>
        /// Resolves the preset to its colour value and takes colour number quadItemNo (0 to 3) of
        /// its sequence. For example, Quad2Color3 calls this with (Quad2, 2) and gets a brush of
        /// the third colour. It returns null when the preset has no colour value. ElementAt throws
        /// if the index is past the end of the sequence. A new brush is built on every read, and
        /// these getters raise no change notification.
        /// </summary>
        private Brush GetQuadColorBrush(QuadColors qc, int quadItemNo)
        {
            var quadColor = ColorCodingUtil.GetQuadColorValue(qc);
            if (quadColor.HasValue)
                return new SolidColorBrush(ColorCodingExtensions.ColorCast(quadColor.Value.ToEnumerable().ElementAt(quadItemNo)));
            return null;
        }

        /// <summary>
        /// Groups the quad color.
        /// </summary>
        /// <value>The group quad color.</value>
        public QuadColors GroupQuadColor
        {
            get { return (QuadColors)GetValue(GroupQuadColorProperty); }
            set { SetValue(GroupQuadColorProperty, value); }
        }

        /// <summary>
        /// Static callback shared by all instances. It forwards to the instance handler and ignores
        /// objects of any other type.
        /// </summary>
        private static void OnGroupQuadColorPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var colorSelector = element as QuadGroupColorSelector;
            if (colorSelector == null)
                return;
            colorSelector.OnGroupQuadColorChanged((QuadColors)e.OldValue, (QuadColors)e.NewValue);
        }

        /// <summary>
        /// Unchecks the button of the old value and checks the button of the new one; None maps to
        /// the clear button. Checking a button also turns the custom selection off. For example,
        /// going from Quad1 to None unchecks option 1, checks Clear and leaves HasAnySelected
        /// false. HasAnySelected counts only the four presets, so None or a custom selection gives
        /// false.
        /// </summary>
        private void OnGroupQuadColorChanged(QuadColors oldColor, QuadColors newColor)
        {
            var oldRadioButton = GetGroupQuadColorButton(oldColor);
            if (oldRadioButton != null && oldRadioButton.IsChecked != false)
                oldRadioButton.IsChecked = false;
            var newRadioButton = GetGroupQuadColorButton(newColor);
            if (newRadioButton != null && !newRadioButton.IsChecked.GetValueOrDefault())
            {
                newRadioButton.IsChecked = true;
                CustomColorSelectorContext.IsChecked = false;
            }  

            HasAnySelected = _groupQuadColorRadioButtons.Any(i => i.Value.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// A list that is not null but has a missing colour, or does not have exactly four entries,
        /// is treated like null. For example, three colours, or four with one null, give no quad
        /// colour. The handler is detached here so the IsChecked changes below do not fire
        /// QuadGroupColorSelected.
        /// </summary>
        public void InitializeQuadColor(IList<System.Drawing.Color?> ancestorsQuadColor) {
            CustomColorSelectorContext.PropertyChanged -= CustomColorSelectorContext_PropertyChanged;
            QuadColor? quadColor;
            if (ancestorsQuadColor != null &&
                (ancestorsQuadColor.Any(color => !color.HasValue) || ancestorsQuadColor.Count != 4))
            {
                quadColor = null;
            }
            else
            {
                quadColor = ancestorsQuadColor == null ? (QuadColor?)null : new QuadColor(ancestorsQuadColor.Select(color => color.Value).ToList());
            }

            // Tries to match the colours to a preset. Colours that match no preset count as
            // custom: the custom option is checked and its four brushes are filled by index.
            // Otherwise GroupQuadColor takes the returned preset and custom is turned off.
            var ancQuad = ColorCodingUtil.GetQuadColorValue(quadColor);
            if (quadColor.HasValue && ancQuad == QuadColors.None)
            {
                CustomColorSelectorContext.IsChecked = true;

                var colorsList = quadColor.Value.ToEnumerable().ToList();
                for (var i = 0; i < colorsList.Count; i++)
                {
                    CustomColorSelectorContext[i] = new SolidColorBrush(ColorCodingExtensions.ColorCast(colorsList[i]));
                }
            }
            else
            {
                GroupQuadColor = ancQuad;
                CustomColorSelectorContext.IsChecked = false;
            }

            // Clear is checked only when no preset button and no custom selection is checked.
            ClearColorRadioButton.IsChecked = _groupQuadColorRadioButtons.Select(item => item.Value).All(radioButton => !radioButton.IsChecked.GetValueOrDefault()) && !CustomColorSelectorContext.IsChecked;

            CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
        }

        /// <summary>
        /// Reads the custom view model's brushes back as drawing colours, in the view model's
        /// order.
        /// </summary>
        public IList<System.Drawing.Color?> CustomColors {
            get {
                return CustomColorSelectorContext.Select(color => ColorCodingUtil.BrushToColor(color as SolidColorBrush)).Cast<System.Drawing.Color?>().ToList();
            }
        }

        public bool IsCheckedCustomQuadColor {
            get { return CustomColorSelectorContext.IsChecked; }
        }

        /// <summary>
        /// None maps to the clear button. A value with no button mapped, or a call made before the
        /// map exists, gives null.
        /// </summary>
        private RadioButton GetGroupQuadColorButton(QuadColors c)
        {
            if (_groupQuadColorRadioButtons == null) return null;

            if (c == QuadColors.None)
                return ClearColorRadioButton;

            if (!_groupQuadColorRadioButtons.ContainsKey(c)) return null;

            return _groupQuadColorRadioButtons[c];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores senders that are not radio buttons or whose Tag is not a QuadColors. The first
        /// branch runs when a different preset is clicked, or the same one while custom is active.
        /// It selects the preset and raises its colours, or null when the preset has no colour
        /// value. Clicking the already chosen preset again clears it instead, so the buttons act as
        /// a toggle.
        /// </summary>
        private void GroupColorButton_Click(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton == null) return;

            var newGroupQuadColor = radioButton.Tag as QuadColors?;
            if (newGroupQuadColor == null) return;

            var selectedGroupQuadColor = newGroupQuadColor.Value;

            if (// Block to execute if color is choosen
                GroupQuadColor != selectedGroupQuadColor || CustomColorSelectorContext.IsChecked)
            {
                GroupQuadColor = selectedGroupQuadColor;
                radioButton.IsChecked = true;
                // The event fires before custom is turned off. Because a preset button is already
                // checked by then, the view model handler raises no second event.
                var quadColor = ColorCodingUtil.GetQuadColorValue(selectedGroupQuadColor);
                QuadGroupColorSelected(quadColor.HasValue ? quadColor.Value.ToEnumerable().Cast<System.Drawing.Color?>().ToList() : null);
                CustomColorSelectorContext.IsChecked = false;
            }
            else
                ClearColor();
        }

        /// <summary>
        /// Setting None checks the clear button through the property callback. The handler
        /// therefore sees Clear checked when custom turns off and raises no extra four-null event.
        /// </summary>
        private void ClearColor() 
        {
            GroupQuadColor = QuadColors.None;
            QuadGroupColorSelected(null);
            CustomColorSelectorContext.IsChecked = false;
        }

        /// <summary>
        /// Runs for true and also for an indeterminate (null) IsChecked.
        /// </summary>
        private void ClearColorRadioButton_Click(object sender, RoutedEventArgs e) {
            if (ClearColorRadioButton.IsChecked != false) {
                ClearColor();
            }
        }

        /// <summary>
        /// Handles the Loaded event of the QuadGroupColorSelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void QuadGroupColorSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached so syncing the buttons raises no selection event. Clear is computed from
            // the button states before the loop below resets the presets to match GroupQuadColor.
            CustomColorSelectorContext.PropertyChanged -= CustomColorSelectorContext_PropertyChanged;
            ClearColorRadioButton.IsChecked = _groupQuadColorRadioButtons.Select(item => item.Value).All(radioButton => !radioButton.IsChecked.GetValueOrDefault()) && !CustomColorSelectorContext.IsChecked;
            foreach (var btn in _groupQuadColorRadioButtons)
            {
                var quadColor = btn.Key;
                btn.Value.IsChecked = quadColor == GroupQuadColor;
            }
            CustomColorSelectorContext.PropertyChanged += CustomColorSelectorContext_PropertyChanged;
        }

        /// <summary>
        /// Lets a click anywhere on a colour grid act as a click on the first RadioButton among its
        /// direct visual children. The event is marked handled. A grid with no such child does
        /// nothing.
        /// </summary>
        private void GroupColorGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            if (grid == null) return;

            var children = VisualTreeHelper.GetChildrenCount(grid);
            for (var i = 0; i < children; i++)
            {
                var radioButton = VisualTreeHelper.GetChild(grid, i) as RadioButton;

                if (radioButton == null) continue;

                e.Handled = true;
                GroupColorButton_Click(radioButton, new RoutedEventArgs());
                return;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The custom colour view model, set once in the constructor. It exposes IsChecked, an
        /// indexer and enumeration of brushes.
        /// </summary>
        private Common.ColorCoding.ICustomColorSelector CustomColorSelectorContext { get; set; }
        
        #endregion

        /// <summary>
        /// The direct cast throws when the sender is not the interface, so the null check only
        /// stops a null sender. Only IsChecked changes are acted on. Turning custom on unchecks
        /// every preset and the clear button and raises the custom colours; GroupQuadColor keeps
        /// its old value, which is why GroupColorButton_Click also tests the custom state. Turning
        /// custom off while nothing else is checked raises four nulls and checks Clear.
        /// </summary>
        private void CustomColorSelectorContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            var customColorSelectorVm = (Common.ColorCoding.ICustomColorSelector) sender;
            if (customColorSelectorVm == null) return;

            if (e.PropertyName == "IsChecked") {
                if (customColorSelectorVm.IsChecked) {
                    foreach (var radioButton in _groupQuadColorRadioButtons.Values) {
                        radioButton.IsChecked = false;
                    }
                    ClearColorRadioButton.IsChecked = false;
                    QuadGroupColorSelected(CustomColorSelectorContext.Select(color => ColorCodingUtil.BrushToColor(color as SolidColorBrush)).Cast<System.Drawing.Color?>().ToList());
                } else if (!(ClearColorRadioButton.IsChecked.HasValue && ClearColorRadioButton.IsChecked.Value) && !_groupQuadColorRadioButtons.Values.Any(radioButton => radioButton.IsChecked.GetValueOrDefault())) {
                    QuadGroupColorSelected(
                        new List<System.Drawing.Color?> {null, null, null, null});
                    ClearColorRadioButton.IsChecked = true;
                }
            }
        }
    }
}
