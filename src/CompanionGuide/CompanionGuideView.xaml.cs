using System.Windows;

namespace FTM.UI.Common.CompanionGuide
{
    /// <summary>
    /// The Companion Guide offer; DialogService runs its view model's lookup when shown and closes
    /// it when the view model asks.
    /// </summary>
    public partial class CompanionGuideView : Window
    {
        public CompanionGuideView()
        {
            InitializeComponent();
        }
    }
}
