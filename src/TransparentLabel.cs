/*
 * Label created with the transparent extended style 0x20, the same flag as WS_EX_TRANSPARENT. It
 * is marked opaque and not double buffered, so no background is erased and the text draws over
 * what lies beneath.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class TransparentLabel : Label
    {
        public TransparentLabel()
        {
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x20;
                return createParams;
            }
        }
    }
}
