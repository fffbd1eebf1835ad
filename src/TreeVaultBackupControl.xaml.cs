using System.Windows.Controls;

namespace FTM.UI.Common
{
	/// <summary>
	/// Interaction logic for TreeVaultBackupControl.xaml
	/// </summary>
	public partial class TreeVaultBackupControl : UserControl
	{
		/// <summary>
		/// Hosted by the tab's ElementHost, which sets its DataContext.
		/// </summary>
		public TreeVaultBackupControl()
		{
			InitializeComponent();
		}
	}
}
