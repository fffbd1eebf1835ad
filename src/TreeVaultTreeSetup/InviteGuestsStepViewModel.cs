/*
 * Backs a setup wizard step that holds a chosen GuestListActions value and offers help, web-link,
 * continue and cancel commands. Continue writes the chosen value into the shared wizard state and
 * then completes the step, while Cancel completes it without writing anything. HasGuests is read
 * from the sharing service on each access.
 */
namespace FTM.UI.Common.TreeVaultTreeSetup
{
    using MyFamily.Shared.Interfaces;
    using MyFamily.Shared.LocationConfiguration;
    using System;
    using System.Windows.Input;
    using FTM.Shared;
    using System.Windows.Forms;

    public class InviteGuestsStepViewModel : TreeSetupWizardStepBase
    {
        public InviteGuestsStepViewModel(TreeSetupWizardViewModel parent)
            : base(parent)
        {
        }

        public GuestListActions GuestListAction
        {
            get => Get<GuestListActions>();
            set => Set(value);
        }

        public bool HasGuests
        {
            // This yields false when there is no work item, or when no sharing service can be
            // resolved, so either case reads as having no guests.
            get { return Parent.WorkItem?.Services.Get<ITreeVaultSharingBaseService>()?.HasLocalGuests ?? false; }
        }


        public override TreeSetupWizardSteps NextStep =>
            TreeSetupWizardSteps.None;

        public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(() =>
        {
            // Any exception from opening help is caught and ignored, so a missing or broken help
            // file leaves the command doing nothing.
            try
            {
                HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/Inviting_people_to_view_your_tree.htm");
            }
            catch (Exception)
            {
            }
        });



        public ICommand StartLiveChatCommand => Get<ICommand>() ?? CreateCommand(() =>
        {

            Utils.OpenUrlInBrowser(((ILocationSet)LocationProvider.Current).TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
        });
        public ICommand ContinueCommand => Get<ICommand>() ?? CreateCommand(() =>
        {
            // The selection reaches the wizard state only on this path.
            WizardState.GuestListAction = GuestListAction;
            Complete();
        });

        public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(() =>
        {
            Complete();
        });

        public ICommand ConnectCommand => Get<ICommand>() ?? CreateCommand<string>((param) =>
        {

            Utils.OpenUrlInBrowser(((ILocationSet)LocationProvider.Current).TreeVaultUsingConnectURL.AbsoluteUri);
        });

    }
}
