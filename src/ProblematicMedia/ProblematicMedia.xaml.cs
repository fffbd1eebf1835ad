/*
 * A user control that clears its data context whenever its popup closes, so a closed popup no
 * longer holds the item it was showing.
 */
using System.Windows.Controls;

namespace FTM.UI.Common.ProblematicMedia
{
    public partial class ProblematicMedia : UserControl
    {
        public ProblematicMedia()
        {
            InitializeComponent();

            _popup.Closed += _popup_Closed;
        }

        private void _popup_Closed(object sender, System.EventArgs e)
        {
            this.DataContext = null;
        }
    }
}
