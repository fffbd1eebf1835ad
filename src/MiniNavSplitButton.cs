using System.Drawing;
using System.Windows.Forms;
using FTM.Shared.Controls;

namespace FTM.UI.Common
{
    /// <summary>
    /// A node of the mini-navigator: a flat split button showing a person's name (Tag holds the
    /// person), with a line before its drop-down part (ShowSplitLine) and a heavier border when it
    /// is the selected person's node (Selected).
    /// </summary>
    public class MiniNavSplitButton : SplitButtonEx
    {
        private bool _showSplitLine = true;
        private bool _selected;

        public MiniNavSplitButton()
        {
            FlatStyle = FlatStyle.Flat;
            TextAlign = ContentAlignment.MiddleLeft;
            AutoEllipsis = true;
            FlatAppearance.BorderColor = Color.FromArgb(96, 116, 160);
        }

        public bool ShowSplitLine
        {
            get { return _showSplitLine; }
            set { _showSplitLine = value; Invalidate(); }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                FlatAppearance.BorderSize = value ? 2 : 1;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (ShowSplit && ShowSplitLine && ContextMenuStrip != null)
            {
                Rectangle split = SplitRectangle;
                using (Pen line = new Pen(FlatAppearance.BorderColor))
                    pevent.Graphics.DrawLine(line, split.Left, split.Top + 3, split.Left, split.Bottom - 4);
            }
        }
    }
}
