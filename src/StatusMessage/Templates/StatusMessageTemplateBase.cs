/*
 * Base control for the status-message templates. It holds the current message, the host that can
 * dismiss it, and a close controller that hover events switch between deny and allow. Subclasses
 * call InitFonts in their constructor, override ApplyFont and LoadMessage, and use GetPicImage for
 * icons. OnFontChange picks the font size from the form width.
 */
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Image = System.Drawing.Image;

namespace FTM.UI.Common.StatusMessage.Templates
{
    public class StatusMessageTemplateBase : UserControl
    {
        private Font _wideScreenFont;
        private Font _thinScreenFont;
        protected IStatusMessageHost Host;
        protected FtmStatusMessage Message;

        private IStatusMessageCloseController _closeController;

        /// <summary>
        /// Builds 8 pt and 10 pt fonts from the subclass's label family. This must run before
        /// OnFontChange, which hands one of these fonts to ApplyFont.
        /// </summary>
        protected void InitFonts(FontFamily fontFamily)
        {
            InitializeComponent();
            _wideScreenFont = new Font(fontFamily, 10);
            _thinScreenFont = new Font(fontFamily, 8);
        }

        /// <summary>
        /// The close controller may be null, since both uses of it are null-conditional.
        /// </summary>
        public void AttachHost(IStatusMessageHost host, IStatusMessageCloseController closeController)
        {
            Host = host;
            _closeController = closeController;
        }

        public virtual void LoadMessage(FtmStatusMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// For example, a form 999 pixels wide gets the 8 pt font, while 1000 or more gets 10 pt.
        /// </summary>
        public void OnFontChange(Form form)
        {
            var targetFont = (form.Width < 1000) ?
                _thinScreenFont :
                _wideScreenFont;

            ApplyFont(targetFont);
        }

        protected virtual void ApplyFont(Font targetFont)
        {
        }

        public virtual void OnMouseClick()
        {
        }

        public void OnMouseEnter()
        {
            _closeController?.DenyClose();
        }

        public void OnMouseLeave()
        {
            _closeController?.AllowClose();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // StatusMessageTemplateBase
            // 
            this.Name = "StatusMessageTemplateBase";
            this.Size = new System.Drawing.Size(600, 24);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Warning and Error share one icon, Letter and PhotoCollectionLimitReached share the
        /// letter icon, and any other type, such as Info, gets the info icon.
        /// </summary>
        protected Image GetPicImage(FtmStatusType ftmStatusType)
        {
            switch (ftmStatusType)
            {
                case FtmStatusType.Critical:
                    return FTM.Shared.GlobalResources.critical;
                case FtmStatusType.Warning:
                case FtmStatusType.Error:
                    return FTM.Shared.GlobalResources.warning;
                case FtmStatusType.Open:
                    return FTM.Shared.GlobalResources.TreeVaultIcon;
                case FtmStatusType.PhotoCollectionLimitReached:
                    return FTM.Shared.GlobalResources.Letter_icon_22;
                case FtmStatusType.Letter:
                    return FTM.Shared.GlobalResources.Letter_icon_22;
                default:
                    return FTM.Shared.GlobalResources.InfoIcon;
            }
        }
    }
}
