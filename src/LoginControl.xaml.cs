using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.UI.Common.ViewModel;

namespace FTM.UI.Common
{
	/// <summary>
	/// Interaction logic for LoginControl.xaml
	/// </summary>
	public partial class LoginControl : UserControl
	{
		public LoginControl()
		{
			InitializeComponent();
			DataContextChanged += LoginControl_DataContextChanged;
		}

		/// <summary>
		/// Only a TreeVaultLoginVM receives this control's Dispatcher. A null or other DataContext
		/// is ignored.
		/// </summary>
		private void LoginControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var loginVm = e.NewValue as TreeVaultLoginVM;
			if (loginVm != null)
			{
				loginVm.CurrentDispatcher = Dispatcher;
			}
		}

		/// <summary>
		/// Selecting everything on focus lets the next keystroke replace the existing password.
		/// </summary>
		private void PasswordBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) =>
			(sender as PasswordBox)?.SelectAll();
		
	}
}
