namespace FTM.UI.Common.TreeVaultTreeSetup
{
	/// <summary>
	/// The view of the wizard's AddMediaStepViewModel, built by the step's data template.
	/// </summary>
	public partial class AddMediaStep : System.Windows.Controls.UserControl
	{
		public AddMediaStep()
		{
			InitializeComponent();
		}
	}
}
