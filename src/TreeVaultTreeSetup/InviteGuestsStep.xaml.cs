namespace FTM.UI.Common.TreeVaultTreeSetup
{
	/// <summary>
	/// The view of the wizard's InviteGuestsStepViewModel, built by the step's data template.
	/// </summary>
	public partial class InviteGuestsStep : System.Windows.Controls.UserControl
	{
		public InviteGuestsStep()
		{
			InitializeComponent();
		}
	}
}
