/*
 * Password prompt form whose controls, layout and OK and Cancel results all come from the
 * designer-generated InitializeComponent.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.Common.RestoreFtmDatabase
{
    [ToolboxItem(false)]
    public partial class EnterPasswordDialog : Form
    {
        public EnterPasswordDialog()
        {
            InitializeComponent();
        }
    }
}
