/*
 * WPF window that only loads its markup-defined content when constructed.
 */
using System.Windows;

namespace FTM.UI.Common
{
	public partial class EnableEncryptionWindow : Window
	{
		public EnableEncryptionWindow()
		{
			InitializeComponent();
		}
	}
}
