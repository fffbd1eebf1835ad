using System.Windows.Controls;

namespace FTM.UI.Common
{
	/// <summary>
	/// Interaction logic for TreeVaultSettingControl.xaml
	/// </summary>
	public partial class TreeVaultSettingControl : UserControl
	{
		/// <summary>
		/// Only loads its XAML; no behaviour is defined in code.
		/// </summary>
		public TreeVaultSettingControl()
		{
			InitializeComponent();
		}
	}
}
