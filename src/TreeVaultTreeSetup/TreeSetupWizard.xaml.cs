/*
 * Hosts the tree-setup wizard as a modal window. Each public entry point opens it at a chosen
 * first step and, once the dialog closes, returns the state object that the steps filled in. The
 * window's data context is the wizard view model, which swaps step view models as steps complete.
 */
using System.Windows;

using DialogWindow = System.Windows.Window;
using FTM.Shared;
using FTM.UI.WindowCustomizer;
using Microsoft.Practices.CompositeUI;
using System.Windows.Forms;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
    /// <summary>
    /// Wizard for antenna tree creation and import step-by-step
    /// </summary>
    public partial class TreeSetupWizard : DialogWindow
    {
        /// <summary>
        /// The data context is set before InitializeComponent so that XAML bindings resolve against
        /// the wizard view model from the start.
        /// </summary>
        private TreeSetupWizard(WorkItem workItem)
        {
            WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
            this.DataContext = new TreeSetupWizardViewModel(workItem);
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
        }

        private TreeSetupWizardViewModel ViewModel => (TreeSetupWizardViewModel)this.DataContext;

        public static TreeSetupWizardState CreateAntennaTree(Microsoft.Practices.CompositeUI.WorkItem workItem)
            => Show(workItem, TreeSetupWizardSteps.CreateAntennaTree);

        public static TreeSetupWizardState UpgradeAntennaTree(Microsoft.Practices.CompositeUI.WorkItem workItem)
            => Show(workItem, TreeSetupWizardSteps.UpgradeAntennaTree);

        public static TreeSetupWizardState InviteGuests(Microsoft.Practices.CompositeUI.WorkItem workItem)
            => Show(workItem, TreeSetupWizardSteps.InviteGuests);

        public static TreeSetupWizardState AddMedia(Microsoft.Practices.CompositeUI.WorkItem workItem)
            => Show(workItem, TreeSetupWizardSteps.AddMedia);

        private static TreeSetupWizardState Show(Microsoft.Practices.CompositeUI.WorkItem workItem, TreeSetupWizardSteps step)
        {
            // The nested initializer sets CurrentStep on the view model the constructor created,
            // and that setter builds and shows the first step before ShowDialog runs.
            var window = new TreeSetupWizard(workItem)
            {
                ViewModel =
                {
                    CurrentStep = step,
                }
            };

            window.ShowDialog();
            // ShowDialog blocks until the window closes, so the returned state holds whatever the
            // steps recorded.
            return window.ViewModel.WizardState;
        }
    }

    /// <summary>
    /// Results collected by the wizard steps; a null member means no step set it, for instance when
    /// a step was cancelled.
    /// </summary>
    public class TreeSetupWizardState
    {
        public bool? CreateAntennaTree { get; set; }

        public bool? IncludeMedia { get; set; }

        public GuestListActions? GuestListAction { get; set; }
    }
}
