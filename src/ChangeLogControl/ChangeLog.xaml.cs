using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common.HistoryTreeListView.Controls;
using System.Linq;
using System.Windows.Media;
using FTM.UI.Common.HistoryTreeListView.ViewModels;

namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>
    /// Interaction logic for ChangeLog.xaml
    /// </summary>
    public partial class ChangeLog : UserControl
    {
        /// <summary>
        /// Gets max for slider size of ChangeLogSizeSlider 
        /// This data used by the XAML binding
        /// </summary>
        public static double ChangeLogSizeSliderMaximum => 5000d;
        /// <summary>
        /// Gets min for slider size of ChangeLogSizeSlider 
        /// This data used by the XAML binding
        /// </summary>
        public static double ChangeLogSizeSliderMinimum => 1000d;
        /// <summary>
        /// Gets step for slider size of ChangeLogSizeSlider 
        /// This data used by the XAML binding
        /// </summary>
        public static double ChangeLogSizeSliderStep => 1000d;
        /// <summary>
        /// Gets slider ticks collection for the ChangeLogSizeSlider 
        /// This data used by the XAML binding
        /// </summary>
        public static DoubleCollection ChangeLogSizeSliderTicks => new DoubleCollection(Enumerable.Range(1, 5).Select((v) => v * ChangeLogSizeSliderStep));

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeLog"/> class.
        /// </summary>
        public ChangeLog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates columns size for the tree history view
        /// </summary>
        public void RefreshInnerControls()
        {
            // Lets the host re-size the history columns after the control is shown or changed.
            TreeHistoryListView.UpdateListViewColumns(historyListView._treeHistory);
        }

        /// <summary>
        /// True while the thumb is being dragged. This makes the size apply once on release instead
        /// of for every value passed during the drag.
        /// </summary>
        private bool _sliderDragStarted;

        private void ChangeLogSizeSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes made by click or keyboard still apply at once. Only drag movement is
            // deferred.
            if (_sliderDragStarted)
            {
                return;
            }

            (DataContext as ChangeLogViewModel)?.SetChangeMacroCommandMaxCount((int)e.NewValue);
        }

        private void ChangeLogSizeSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The flag is cleared before the final value is applied. Dragging from 1000 to 4000
            // gives one call with 4000. Snapping is not enabled, so a value of 2500.7 is truncated
            // to 2500.
            _sliderDragStarted = false;
            (DataContext as ChangeLogViewModel)?.SetChangeMacroCommandMaxCount((int)ChangeLogSizeSlider.Value);
        }

        private void ChangeLogSizeSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            _sliderDragStarted = true;
        }
    }
}
