/*
 * Hosts the filter UI and lets callers rescale its root grid through SetScale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FTM.UI.Common.PeopleCollection
{
    /// <summary>
    /// Interaction logic for FiltersControl.xaml
    /// </summary>
    public partial class FiltersControl : UserControl
    {
        public FiltersControl()
        {
            this.InitializeComponent();
        }

        public void SetScale(double xScale, double yScale)
        {
            // A layout transform applies before layout, so neighboring elements make room for the
            // scaled size.
            _rootGrid.LayoutTransform = new ScaleTransform(xScale, yScale);
        }
    }
}
