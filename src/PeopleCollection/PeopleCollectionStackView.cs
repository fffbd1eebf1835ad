/*
 * Shows a vertical strip of three toggle buttons that acts as a single-choice selector. The
 * designer code wires each button's Click to one shared handler that leaves only the clicked
 * button checked. Hover events on the buttons swap the control's cursor to a hand and back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common.PeopleCollection
{
    [ToolboxItem(false)]
    public partial class PeopleCollectionStackView : System.Windows.Forms.UserControl
    {
        

        public PeopleCollectionStackView()
        {
            
            InitializeComponent();
            // Set after InitializeComponent because stackStrip exists only once the designer code
            // has created it; StackRenderer paints the dark background and the gradient button
            // faces.
            stackStrip.Renderer = new StackRenderer();

            index.Image = FTM.Shared.GlobalResources.lpane_index;
            bookmarks.Image = FTM.Shared.GlobalResources.lpane_bookmark;
            history.Image = FTM.Shared.GlobalResources.lpane_history;
        }


        void StackView_Load(object sender, EventArgs e)
        {
            this.AutoSize = true;
        }

        /// <summary>
        /// Returns the strip's own item collection rather than a copy, so callers can add or change
        /// buttons.
        /// </summary>
        public ToolStripItemCollection Items { get { return stackStrip.Items; } }

        /// <summary>
        /// Shared by all three buttons. The sender ends up checked and every other button
        /// unchecked, whatever CheckOnClick has just done, so clicking the current button again
        /// keeps it selected.
        /// </summary>
        void stackButton_Click(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in stackStrip.Items)
            {
                if (item != sender && item is System.Windows.Forms.ToolStripButton)
                {
                    ((ToolStripButton)item).Checked = false;
                }
                else if (item is System.Windows.Forms.ToolStripButton)
                {
                    ((ToolStripButton)item).Checked = true;
                }
            }
        }

        void stackView_MouseEnter(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        void stackView_MouseLeave(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }
    }
}
