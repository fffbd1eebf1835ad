/*
 * Code-behind for a WPF window whose only logic is loading its XAML-defined content when it is
 * constructed.
 */
using System.Windows;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
	/// <summary>
	/// Interaction logic for InvitationEmailCustomizeWindow.xaml
	/// </summary>
	public partial class InvitationEmailCustomizeWindow : Window
	{
		public InvitationEmailCustomizeWindow()
		{
			this.InitializeComponent();
		}
	}
}
