/*
 * A borderless fast-fill name box with three image-only buttons for OK, cancel and continue, all
 * taking icons from one shared image list and each given its own tooltip. The buttons have TabStop
 * off, so the keyboard skips them.
 */
using System.Windows.Forms;
using System.ComponentModel;
using FTM.Shared.Controls;
using FTM.Shared;
using System.Drawing;

namespace FTM.UI.Common {
    [ToolboxItem(false)]
    public class AddPersonEditField : UserControl {
        private ToolTip toolTip;
        private IContainer components;
        public FastFillTextBox textBoxPersonName;
        public Button buttonCancel;
        private ImageList imageListAddPersonButtons;
        public Button buttonOK;
        public Button buttonTab;

        public AddPersonEditField() {
            InitializeComponent();

            BackColor = Settings.Default.ControlLightColor;
            toolTip = new ToolTip(components)
            {
                Active = true,
                ReshowDelay = 500
            };
            toolTip.SetToolTip(buttonOK, GlobalStrings.TooltipOk);
            toolTip.SetToolTip(buttonTab, GlobalStrings.TooltipContinueDataEntry);
            toolTip.SetToolTip(buttonCancel, GlobalStrings.TooltipCancel);

            // Added in this order so that the indexes 0, 1 and 2 set below select OK, cancel and
            // tab; reordering them swaps the icons.
            imageListAddPersonButtons.Images.Add(GlobalResources.Pedigree_OK_check);
            imageListAddPersonButtons.Images.Add(GlobalResources.Pedigree_Cancel_x);
            imageListAddPersonButtons.Images.Add(GlobalResources.Tab_arrow);

            buttonOK.ImageIndex = 0;
            buttonCancel.ImageIndex = 1;
            buttonTab.ImageIndex = 2;

        }

        /// <summary>
        /// Disposing components also disposes the tooltip, image list and text box created with it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddPersonEditField));
            buttonCancel = new Button();
            imageListAddPersonButtons = new ImageList(components);
            buttonOK = new Button();
            buttonTab = new Button();
            textBoxPersonName = new FastFillTextBox(components);
            SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.FlatAppearance.BorderSize = 0;
            buttonCancel.ImageList = imageListAddPersonButtons;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.TabStop = false;
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // imageListAddPersonButtons
            // 
            imageListAddPersonButtons.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imageListAddPersonButtons, "imageListAddPersonButtons");
            imageListAddPersonButtons.TransparentColor = Color.Transparent;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.FlatAppearance.BorderSize = 0;
            buttonOK.ImageList = imageListAddPersonButtons;
            buttonOK.Name = "buttonOK";
            buttonOK.TabStop = false;
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonTab
            // 
            resources.ApplyResources(buttonTab, "buttonTab");
            buttonTab.FlatAppearance.BorderSize = 0;
            buttonTab.ImageList = imageListAddPersonButtons;
            buttonTab.Name = "buttonTab";
            buttonTab.TabStop = false;
            buttonTab.UseVisualStyleBackColor = true;
            // 
            // textBoxPersonName
            // 
            resources.ApplyResources(textBoxPersonName, "textBoxPersonName");
            textBoxPersonName.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            textBoxPersonName.AutoCompleteSource = AutoCompleteSource.CustomSource;
            textBoxPersonName.BorderStyle = BorderStyle.None;
            textBoxPersonName.FastFillLetterMinimum = 4;
            textBoxPersonName.FastFillMode = default(FastFillMode);
            textBoxPersonName.LeaveOnEnter = false;
            textBoxPersonName.Name = "textBoxPersonName";
            textBoxPersonName.ResetTextOnEscape = true;
            // 
            // AddPersonEditField
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonTab);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            Controls.Add(textBoxPersonName);
            Name = "AddPersonEditField";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
