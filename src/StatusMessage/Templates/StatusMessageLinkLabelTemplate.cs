/*
 * Shows a message whose text contains one clickable span. The icon is docked left, the close
 * button and stop-showing box are docked right, and the link label fills the rest. LoadMessage
 * stores the message, then ConfigurePanelViewByMessage sets the text, the icon and, for
 * IFtmTreeStatusLinkMessage, the clickable span. Clicking the span runs the message's action and
 * asks the host to stop showing the message. Hover handling matches the common template.
 */
using System;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common.StatusMessage.Templates
{
    public partial class StatusMessageLinkLabelTemplate : StatusMessageTemplateBase
    {
        /// <summary>
        /// InitializeComponent must run before InitFonts reads the link label's font family.
        /// </summary>
        public StatusMessageLinkLabelTemplate()
        {
            InitializeComponent();
            InitFonts(linkMessage.Font.FontFamily);
            btnClose.BackgroundImage = FTM.Shared.GlobalResources.Close_X_small;
        }

        protected override void ApplyFont(System.Drawing.Font targetFont)
        {
            base.ApplyFont(targetFont);
            if (!Equals(linkMessage.Font, targetFont))
            {
                linkMessage.Font = targetFont;
            }
        }

        public override void LoadMessage(FtmStatusMessage message)
        {
            base.LoadMessage(message);
            ConfigurePanelViewByMessage(message);
        }

        /// <summary>
        /// Hover handlers go on every direct child because entering a child raises the control's
        /// own MouseLeave.
        /// </summary>
        private void StatusMessageLinkLabelTemplate_Load(object sender, EventArgs e)
        {
            Click += (o, args) =>
            {
                OnMouseClick();
            };

            picMessageIcon.Click += (o, args) =>
            {
                OnMouseClick();
            };

            linkMessage.Click += (o, args) =>
            {
                OnMouseClick();
            };

            MouseEnter += (o, args) =>
            {
                OnMouseEnter();
            };

            MouseLeave += (o, args) =>
            {
                OnMouseLeave();
            };

            foreach (Control c in Controls)
            {
                c.MouseEnter += (o, args) =>
                {
                    OnMouseEnter();
                };

                c.MouseLeave += (o, args) =>
                {
                    OnMouseLeave();
                };
            }
        }

        /// <summary>
        /// When called off the UI thread, the call re-runs itself through Invoke and returns
        /// afterwards.
        /// </summary>
        private void ConfigurePanelViewByMessage(FtmStatusMessage message)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                 {
                     ConfigurePanelViewByMessage(message);
                 }));
                return;
            }

            chkStopShowing.Visible = message.CanBeStoppedShowing;
            chkStopShowing.Checked = false;
            // The text is assigned before the span so that the span applies to the new text.
            linkMessage.Text = message.Message;

            // For example, a LinkStart of 10 and a LinkLength of 5 make characters 10 to 14
            // clickable. Messages without the interface keep the span set earlier, which starts as
            // the designer's 7 and 4.
            IFtmTreeStatusLinkMessage linkMessageStatus = message as IFtmTreeStatusLinkMessage;
            if (linkMessageStatus != null)
            {
                linkMessage.LinkArea = new LinkArea(linkMessageStatus.LinkStart, linkMessageStatus.LinkLength);
            }

            picMessageIcon.BackgroundImage = GetPicImage(message.StatusType);

            linkMessage.ForeColor = System.Drawing.Color.Black;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Host.StopDisplayMessage();
        }

        /// <summary>
        /// LinkClicked fires only on the span. The action is optional, and the message is dismissed
        /// either way.
        /// </summary>
        private void linkMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            IFtmTreeStatusLinkMessage linkMessageStatus = Message as IFtmTreeStatusLinkMessage;
            
            if (linkMessageStatus != null)
            {
                linkMessageStatus.LinkAction?.Invoke();
            }

            Host.StopDisplayMessage();
        }

        private void chkStopShowing_Click(object sender, EventArgs e)
        {
        }
    }
}
