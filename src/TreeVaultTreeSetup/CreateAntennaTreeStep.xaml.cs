namespace FTM.UI.Common.TreeVaultTreeSetup
{
	/// <summary>
	/// The view of the wizard's CreateAntennaTreeStepViewModel, built by the step's data template.
	/// </summary>
	public partial class CreateAntennaTreeStep : System.Windows.Controls.UserControl
	{
		public CreateAntennaTreeStep()
		{
			InitializeComponent();
		}
	}
}
