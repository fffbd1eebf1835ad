using System.Windows;

namespace FTM.UI.Common.TVProblematicMedia
{
    /// <summary>
    /// The media TreeVault could not take: each with its thumbnail and Go to, and the backup of
    /// them all to a zip.
    /// </summary>
    public partial class TVProblematicMediaView : Window
    {
        public TVProblematicMediaView()
        {
            InitializeComponent();
        }
    }
}
