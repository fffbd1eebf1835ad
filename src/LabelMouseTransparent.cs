using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// Label that lets mouse input reach whatever lies beneath it by answering every hit test as
    /// transparent.
    /// </summary>
    public class LabelMouseTransparent : Label
    {
        protected override void WndProc(ref Message m)
        {
            // WM_NCHITTEST = 0x0084 
            if (m.Msg == 0x0084)
            {
                // HTTRANSPARENT: the mouse passes through 
                // to whatever lies beneath the label. 
                m.Result = (System.IntPtr)(-1);
            }
            else
            {
                // Otherwise handle the message normally. 
                base.WndProc(ref m);
            }
        }
    }
}
