/*
 * Relays colour choices from the popup's four colour selectors and its clear-all button to
 * subscribers as events, each queued on the dispatcher at Input priority rather than raised
 * directly. InitializeWithColors first ticks or unticks the two ancestor check boxes based on
 * which colour lists are empty, then loads each selector from the matching list. While it runs,
 * _initializing keeps the check box handlers silent. After setup, toggling a check box resends
 * that selector's current choice, so subscribers receive the new check box state together with the
 * colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using FTM.Shared.Controls;
using MyFamily.Shared.Data;
using Color = System.Drawing.Color;

namespace FTM.UI.Common
{
    public partial class ColorCodingPopup
    {
        /// <summary>
        /// True only inside InitializeWithColors; the check box handlers test it and return, so
        /// ticking boxes during setup raises neither ancestor event.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Each event starts with an empty handler, so its delegate is not null and can be passed
        /// to BeginInvoke even with no subscribers.
        /// </summary>
        public event Action<IList<Color?>> PersonMultiColorSelected = a => { };
        public event Action<Color?> PersonColorSelected = a => { };
        public event Action<Color?, bool> AncestorsColorSelected = (a, b) => { };
        public event Action<IList<Color?>, bool> AncestorsQuadColorSelected = (a, b) => { };
        public event Action<Color?> DescendantsColorSelected = a => { };
        public event Action ClearAllColorsSelected = () => { };

        public ColorCodingPopup()
        {
            InitializeComponent();

            _personColorSelector.GroupMultiColorSelected += _personColorSelector_GroupMultiColorSelected;
            _personColorSelector.GroupColorSelected += _personColorSelector_GroupColorSelected;

            _personAncestorsColorSelector.GroupColorSelected += _personAncestorsColorSelector_GroupColorSelected;
            _personAncestorsQuadColorSelector.QuadGroupColorSelected += _personAncestorsQuadColorSelector_QuadGroupColorSelected;
            _personDescendantsColorSelector.GroupColorSelected += _personDescendantsColorSelector_GroupColorSelected;

            _personAncestorsCheckBox.Checked += PersonAncestorsCheckBoxOnCheckedOrUnchecked;
            _personAncestorsCheckBox.Unchecked += PersonAncestorsCheckBoxOnCheckedOrUnchecked;

            _personAncestorsQuadCheckBox.Checked += PersonAncestorsQuadCheckBoxOnCheckedOrUnchecked;
            _personAncestorsQuadCheckBox.Unchecked += PersonAncestorsQuadCheckBoxOnCheckedOrUnchecked;
        }

        private void PersonAncestorsCheckBoxOnCheckedOrUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var groupSingleColor = _personAncestorsColorSelector.GroupSingleColor;
            // Returns when nothing is chosen, meaning no preset colour (Undefiend) and the custom
            // colour option is unchecked; there is then nothing to resend.
            if (_initializing || (groupSingleColor == SingleColors.Undefiend && !_personAncestorsColorSelector.IsCheckedCustomColor)) return;

            // A custom choice sends CustomColor, while a preset is converted through
            // GetSingleColorNullableValue, which yields null when the preset has no colour.
            _personAncestorsColorSelector_GroupColorSelected(groupSingleColor == SingleColors.Undefiend ? _personAncestorsColorSelector.CustomColor : groupSingleColor.GetSingleColorNullableValue());
        }

        private void PersonAncestorsQuadCheckBoxOnCheckedOrUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var groupQuadColor = _personAncestorsQuadColorSelector.GroupQuadColor;
            if (_initializing || (groupQuadColor == QuadColors.None && !_personAncestorsQuadColorSelector.IsCheckedCustomQuadColor)) return;

            // A preset is expanded from ColorCodingUtil's quad value into a list of nullable
            // colours. The ?. makes colors null if GetQuadColorValue returns null.
            IList<Color?> colors = groupQuadColor == QuadColors.None ? _personAncestorsQuadColorSelector.CustomColors : ColorCodingUtil.GetQuadColorValue(groupQuadColor)?.ToEnumerable().Cast<Color?>().ToList();
            _personAncestorsQuadColorSelector_QuadGroupColorSelected(colors);
        }

        public void InitializeWithColors(IList<Color?> personColors, IList<Color?> ancestorsColors, IList<Color?> ancestorsQuadColors, IList<Color?> descendantsColors, IList<Color?> ancestorsDescendantsColors,
            IList<Color?> ancestorsDescendantsQuadColors)
        {
            try
            {
                // The finally block clears the flag even if a selector throws, so later check box
                // changes are not silenced for good.
                _initializing = true;

                // Boxes are set before colours because SetColorCodingColors reads the check box
                // states to pick which list each ancestor selector loads.
                TickColorCodingBoxes(ancestorsColors, ancestorsQuadColors, ancestorsDescendantsColors, ancestorsDescendantsQuadColors);
                SetColorCodingColors(personColors, ancestorsColors, ancestorsQuadColors, descendantsColors, ancestorsDescendantsColors, ancestorsDescendantsQuadColors);
            }
            finally
            {
                _initializing = false;
            }
        }

        private void SetColorCodingColors(IList<Color?> personColors, IList<Color?> ancestorsColors, IList<Color?> ancestorsQuadColors, IList<Color?> descendantsColors,
            IList<Color?> ancestorsDescendantsColors, IList<Color?> ancestorsDescendantsQuadColors)
        {
            _personColorSelector.InitializeMultiColor(personColors);
            // Only the first entry is used, and FirstOrDefault gives null for an empty list. For
            // example, with ancestorsColors empty and ancestorsDescendantsColors holding one
            // colour, the box was ticked and that colour is loaded.
            _personAncestorsColorSelector.InitializeSingleColor(_personAncestorsCheckBox.IsChecked.GetValueOrDefault() ? ancestorsDescendantsColors.FirstOrDefault() : ancestorsColors.FirstOrDefault());
            _personAncestorsQuadColorSelector.InitializeQuadColor(_personAncestorsQuadCheckBox.IsChecked.GetValueOrDefault() ? ancestorsDescendantsQuadColors : ancestorsQuadColors);
            _personDescendantsColorSelector.InitializeSingleColor(descendantsColors.FirstOrDefault());
        }

        private void TickColorCodingBoxes(IList<Color?> ancestorsColors, IList<Color?> ancestorsQuadColors, IList<Color?> ancestorsDescendantsColors, IList<Color?> ancestorsDescendantsQuadColors)
        {
            // A box changes only when both of its lists are non-null; otherwise it keeps its
            // previous state. It is ticked only when the ancestors list is empty and the
            // ancestors-and-descendants list is not.
            if (ancestorsColors != null && ancestorsDescendantsColors != null)
            {
                if (!ancestorsColors.Any() && ancestorsDescendantsColors.Any()) _personAncestorsCheckBox.IsChecked = true;
                else _personAncestorsCheckBox.IsChecked = false;
            }

            if (ancestorsQuadColors != null && ancestorsDescendantsQuadColors != null)
            {
                if (!ancestorsQuadColors.Any() && ancestorsDescendantsQuadColors.Any()) _personAncestorsQuadCheckBox.IsChecked = true;
                else _personAncestorsQuadCheckBox.IsChecked = false;
            }
        }

        private void _personColorSelector_GroupMultiColorSelected(IList<Color?> colors)
        {
            // BeginInvoke queues the event, so subscribers run after the selector's handler
            // returns rather than inside it.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, PersonMultiColorSelected, colors);
        }

        private void _personColorSelector_GroupColorSelected(Color? color)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Input, PersonColorSelected, color);
        }

        private void _personAncestorsColorSelector_GroupColorSelected(Color? color)
        {
            // Passes the check box state as the bool argument; GetValueOrDefault turns an
            // indeterminate (null) state into false.
            if (AncestorsColorSelected != null) Dispatcher.BeginInvoke(DispatcherPriority.Input, AncestorsColorSelected, color, _personAncestorsCheckBox.IsChecked.GetValueOrDefault());
        }

        private void _personAncestorsQuadColorSelector_QuadGroupColorSelected(IList<Color?> colors)
        {
            // Sends the same check box flag with the quad colour list as the single-colour handler
            // does.
            if (AncestorsQuadColorSelected != null) Dispatcher.BeginInvoke(DispatcherPriority.Input, AncestorsQuadColorSelected, colors, _personAncestorsQuadCheckBox.IsChecked.GetValueOrDefault());
        }

        private void _personDescendantsColorSelector_GroupColorSelected(Color? color)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Input, DescendantsColorSelected, color);
        }

        private void ClearAllColors_Click(object sender, RoutedEventArgs e)
        {
            // Checks the enabled state again before forwarding, so a disabled button never raises
            // ClearAllColorsSelected.
            if (ClearAllColorsEnabled) Dispatcher.BeginInvoke(DispatcherPriority.Input, ClearAllColorsSelected);
        }

        /// <summary>
        /// Reads and writes the button's IsEnabled directly, and ClearAllColors_Click checks the
        /// same value.
        /// </summary>
        public bool ClearAllColorsEnabled
        {
            get { return _clearAllColors.IsEnabled; }
            set { _clearAllColors.IsEnabled = value; }
        }
    }
}
