/*
 * Answers collected by a wizard run. Each value stays null unless a step sets it, so callers can
 * tell unanswered from false.
 */
namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public class TreeSetupWizardState
	{
		public bool? CreateAntennaTree { get; set; }

		public bool? IncludeMedia { get; set; }

		public GuestListActions? GuestListAction { get; set; }
	}
}
