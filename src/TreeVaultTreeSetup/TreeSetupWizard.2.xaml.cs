/*
 * Modal window hosting the tree setup wizard. Each public static entry point opens it at a chosen
 * starting step, blocks until it closes, and returns the TreeSetupWizardState the steps filled in.
 * The window is owned by the application's main form.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Resources;
using FTM.Shared;
using FTM.UI;
using Microsoft.Practices.CompositeUI;


namespace FTM.UI.Common.TreeVaultTreeSetup
{
	/// <summary>
	/// Interaction logic for TreeSetupWizard.xaml
	/// </summary>
	public partial class TreeSetupWizard : Window
	{
		private TreeSetupWizard(WorkItem workItem)
		{
			FTM.UI.WindowCustomizer.WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
			DataContext = new TreeSetupWizardViewModel(workItem);

			InitializeComponent();
		}

		protected override void OnSourceInitialized(System.EventArgs e)
		{
			base.OnSourceInitialized(e);

			// Hiding the icon waits until the native window exists, which is what
			// OnSourceInitialized signals.
			FTM.UI.WindowCustomizer.WindowHelper.HideIcon(this);
		}

		private TreeSetupWizardViewModel ViewModel => (TreeSetupWizardViewModel)DataContext;

		public static TreeSetupWizardState CreateAntennaTree(WorkItem workItem) =>
			Show(workItem, TreeSetupWizardSteps.CreateAntennaTree);

		public static TreeSetupWizardState UpgradeAntennaTree(WorkItem workItem) =>
			Show(workItem, TreeSetupWizardSteps.UpgradeAntennaTree);

		public static TreeSetupWizardState InviteGuests(WorkItem workItem) =>
			Show(workItem, TreeSetupWizardSteps.InviteGuests);

		public static TreeSetupWizardState AddMedia(WorkItem workItem) =>
			Show(workItem, TreeSetupWizardSteps.AddMedia);

		private static TreeSetupWizardState Show(WorkItem workItem, TreeSetupWizardSteps step)
		{
			// Setting CurrentStep in the initializer already creates and shows the first step's
			// view model before ShowDialog. OnDialogShown then finds Content set and does nothing.
			var dialog = new TreeSetupWizard(workItem)
			{
				ViewModel = { CurrentStep = step }
			};
			dialog.ShowDialog();
			// The state is returned however the window closed; answers no step wrote stay null.
			return dialog.ViewModel.WizardState;
		}
	}
}
