
/*
 * Enums for the tree setup wizard; each TreeSetupWizardSteps member with a StepDefinition
 * attribute pairs a step type with its view model type, and None is pinned at 100.
 */
namespace FTM.UI.Common.TreeVaultTreeSetup
{
    public enum TreeSetupWizardSteps
    {
        [StepDefinition(typeof(CreateAntennaTreeStep), typeof(CreateAntennaTreeStepViewModel))]
        CreateAntennaTree, 
        /// <summary>
        /// UpgradeAntennaTree reuses the same step and view model types as AddMedia.
        /// </summary>
        [StepDefinition(typeof(AddMediaStep), typeof(AddMediaStepViewModel))]
        UpgradeAntennaTree,
        [StepDefinition(typeof(AddMediaStep), typeof(AddMediaStepViewModel))]
        AddMedia,
        [StepDefinition(typeof(InviteGuestsStep), typeof(InviteGuestsStepViewModel))]
        InviteGuests,
        /// <summary>
        /// The explicit 100 keeps None apart from the step values 0 to 3.
        /// </summary>
        None = 100
    }

    public enum CreateAntennaTreeStepType
    {
        Undefined,
        Default,
        MediaSizeLimit,
        MediaSizeDeadLimit,
        MediaNotAllowed
    }

    public enum AddMediaStepWarningType
    {
        None,
        MediaSizeLimit,
        MediaSizeDeadLimit
    }

    public enum GuestListActions
    {
        Generate,
        EnterEmails,
        UseCurrent
    }
}
