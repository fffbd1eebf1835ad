/*
 * Shows one status message in a single row: an icon, bold text, a close button, an optional "stop
 * showing" check box, an open/log-in button and a hidden upgrade-link panel. LoadMessage stores
 * the message in the base class, then ConfigurePanelViewByMessage resets each optional control and
 * turns on only those that the message's status type or runtime type calls for. The button, link
 * and check box handlers read the stored Message and dismiss it through Host, which AttachHost
 * sets. Hovering over the control or any direct child tells the close controller to keep the
 * message open.
 */
using System;
using System.Windows.Forms;
using FTM.Shared;
using Color = System.Drawing.Color;

namespace FTM.UI.Common.StatusMessage.Templates
{
    public partial class StatusMessageCommonTemplate : StatusMessageTemplateBase
    {
        /// <summary>
        /// InitializeComponent must run first, because InitFonts reads the font family from the
        /// label it creates. The open button starts hidden until a message asks for it.
        /// </summary>
        public StatusMessageCommonTemplate()
        {
            InitializeComponent();
            InitFonts(lblMessage.Font.FontFamily);
            btnClose.BackgroundImage = FTM.Shared.GlobalResources.Close_X_small;
            btnOpenTree.Visible = false;
        }

        /// <summary>
        /// The label font is only reassigned when it differs, so repeated width checks that pick
        /// the same font leave the label alone.
        /// </summary>
        protected override void ApplyFont(System.Drawing.Font targetFont)
        {
            base.ApplyFont(targetFont);
            if (!Equals(lblMessage.Font, targetFont))
            {
                lblMessage.Font = targetFont;
            }
        }

        /// <summary>
        /// The base call stores the message for the click handlers, and the second call updates the
        /// visible controls.
        /// </summary>
        public override void LoadMessage(FtmStatusMessage message)
        {
            base.LoadMessage(message);
            ConfigurePanelViewByMessage(message);
        }

        /// <summary>
        /// Handlers are attached on Load, not in the constructor, and each Load adds another set.
        /// Only the control itself, the icon and the message label route clicks to OnMouseClick.
        /// The buttons and the check box do not.
        /// </summary>
        private void StatusMessageCommonTemplate_Load(object sender, EventArgs e)
        {
            Click += (o, args) =>
            {
                OnMouseClick();
            };

            picMessageIcon.Click += (o, args) =>
            {
                OnMouseClick();
            };

            lblMessage.Click += (o, args) =>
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

            // Moving the pointer from the control onto a child raises the control's MouseLeave, so
            // each direct child also reports enter and leave. This keeps closing denied while the
            // pointer is anywhere in the row. The labels inside the upgrade panel are not
            // iterated, but the panel itself is.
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
        /// When called off the UI thread, the call re-runs itself through Invoke and returns once
        /// that synchronous call finishes.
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

            // These resets run before the switch so that nothing shown for a previous message
            // carries over.
            pnlUpgradeTreeVaultSubscription.Visible = false;
            chkStopShowing.Visible = message.CanBeStoppedShowing;
            chkStopShowing.Checked = false;
            lblMessage.Text = message.Message;
            btnOpenTree.Visible = false;
            picMessageIcon.BackgroundImage = GetPicImage(message.StatusType);

            lblMessage.ForeColor = Color.Black;

            // Open shows the button as a log-in button. The listed error-like types show only text
            // and icon. Any other type, such as Info, shows the open button for an
            // FtmOpenTreeStatusMessage and the upgrade panel for an upgrade message.
            switch (message.StatusType)
            {
                case FtmStatusType.Open:
                    btnOpenTree.Text = GlobalStrings.LogIn;
                    btnOpenTree.Visible = true;
                    break;
                case FtmStatusType.Error:
                case FtmStatusType.Critical:
                case FtmStatusType.Warning:
                case FtmStatusType.Letter:
                case FtmStatusType.PhotoCollectionLimitReached:
                    break;
                default:
                    {

                        if (message is FtmOpenTreeStatusMessage)
                        {
                            btnOpenTree.Text = GlobalStrings.Open;
                            btnOpenTree.Visible = true;
                        }

                        pnlUpgradeTreeVaultSubscription.Visible = message is IFtmUpgradeTreeVaultMediaPlanStatusMessage;
                        break;
                    }
            }
        }

        /// <summary>
        /// One button serves two roles. The two type checks are independent, so a message of both
        /// types runs both actions. The message is dismissed in every case.
        /// </summary>
        private void btnOpenTree_Click(object sender, EventArgs e)
        {
            FtmOpenTreeStatusMessage openMessage = Message as FtmOpenTreeStatusMessage;
            if (openMessage != null)
            {
                openMessage.ButtonAction?.Invoke();
            }

            IFtmTreeVaultChangesNotUploadedMessage changesMessage = Message as IFtmTreeVaultChangesNotUploadedMessage;
            if (changesMessage != null)
            {
                changesMessage.LoginAction();
            }

            Host.StopDisplayMessage();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Host.StopDisplayMessage();
        }

        /// <summary>
        /// The link action is optional, and the message is dismissed even when none is set.
        /// </summary>
        private void LinkUpgrade_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Message is IFtmUpgradeTreeVaultMediaPlanStatusMessage statusMessage)
                statusMessage.LinkAction?.Invoke();
            Host.StopDisplayMessage();
        }

        /// <summary>
        /// CheckBox toggles Checked before raising Click, so each setting is stored as the inverse
        /// of the new state. For example, checking the box on a Warning sets
        /// DisplayImprobableDataWarnings to false, and unchecking it sets it back to true. For
        /// other types, a tree-vault changes message gets DoNotShow on every click, whether the box
        /// is being checked or unchecked.
        /// </summary>
        private void chkStopShowing_Click(object sender, EventArgs e)
        {
            if (Message == null)
                return;

            switch (Message.StatusType)
            {
                case FtmStatusType.Warning:
                    FTM.Shared.Settings.Default.DisplayImprobableDataWarnings = !chkStopShowing.Checked;
                    break;
                case FtmStatusType.Error:
                    FTM.Shared.Settings.Default.DisplayNonCriticalWarnings = !chkStopShowing.Checked;
                    break;
                case FtmStatusType.Info:
                    FTM.Shared.Settings.Default.DisplayInformationalStatus = !chkStopShowing.Checked;
                    break;
                default:
                    {
                        if (Message is IFtmTreeVaultChangesNotUploadedMessage tvSyncTreeChangesMessage)
                        {
                            tvSyncTreeChangesMessage.DoNotShow();

                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// After the base behaviour, focus moves to the message's Control, but only when both the
        /// message and that control are non-null.
        /// </summary>
        public override void OnMouseClick()
        {
            base.OnMouseClick();
            Message?.Control?.Focus();
        }
    }
}
