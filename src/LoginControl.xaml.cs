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
			if (e.OldValue is TreeVaultLoginVM oldVm)
			{
				oldVm.ErrorsChanged -= LoginVm_ErrorsChanged;
			}
			var loginVm = e.NewValue as TreeVaultLoginVM;
			if (loginVm != null)
			{
				loginVm.CurrentDispatcher = Dispatcher;
				loginVm.ErrorsChanged += LoginVm_ErrorsChanged;
				LoginVm_ErrorsChanged(loginVm, null);
			}
		}

		/// <summary>
		/// Selecting everything on focus lets the next keystroke replace the existing password.
		/// </summary>
		private void PasswordBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) =>
			(sender as PasswordBox)?.SelectAll();

		/// <summary>
		/// PasswordBox.SecurePassword can't be bound: each change is copied to the view model.
		/// </summary>
		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			if (DataContext is TreeVaultLoginVM loginVm && sender is PasswordBox box)
			{
				loginVm.Password = box.SecurePassword.Copy();
			}
		}

		/// <summary>
		/// The view model's errors (wrong password beside the field, no connection) are listed
		/// under the fields.
		/// </summary>
		private void LoginVm_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
		{
			var loginVm = (TreeVaultLoginVM)sender;
			var all = new System.Collections.Generic.List<object>();
			foreach (var name in new[] { null, nameof(TreeVaultLoginVM.Email), nameof(TreeVaultLoginVM.Password) })
			{
				foreach (var error in loginVm.GetErrors(name))
				{
					all.Add(error);
				}
			}
			Dispatcher.BeginInvoke(new System.Action(() => errors.ItemsSource = all));
		}
		
	}
}
