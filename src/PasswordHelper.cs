/*
 * Makes a PasswordBox's text bindable through an attached Password property, because
 * PasswordBox.Password cannot be bound directly. A binding that changes the attached value writes
 * it into the box, and the box's PasswordChanged event writes typed text back into the attached
 * value. Before each write into the box, the event handler is detached and then reattached, so the
 * write does not loop back. The handler is hooked once either attached property changes on a
 * PasswordBox; Enabled is the way to hook it without a new Password value.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.Shared.Controls.WPFExtensions;
namespace FTM.UI.Common
{
	// Use example: <PasswordBox foundation:PasswordHelper.Password="{Binding PasswordObj.Password}" Width="180" VerticalContentAlignment="Center" VerticalAlignment="Center"/>
	
	public static class PasswordHelper
	{
		/// <summary>
		/// Default null, two-way by default, coercion returns the value unchanged, and the
		/// PropertyChanged trigger pushes every keystroke to the source.
		/// </summary>
		public static readonly DependencyProperty PasswordProperty =
			DependencyProperty.RegisterAttached("Password",
												typeof(string),
												typeof(PasswordHelper),
												new FrameworkPropertyMetadata(null,
													FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
													OnPasswordPropertyChanged, 
													(o, value) => value,
													true,
													System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

		public static string GetPassword(DependencyObject dp)
		{
			return (string)dp.GetValue(PasswordProperty);
		}

		public static void SetPassword(DependencyObject dp, string value)
		{

			dp.SetValue(PasswordProperty, value);
		}

		// Another pattern attached property: to set this property you need modify your PasswordBox object as
		// <PasswordBox my:PasswordHelper.Password="{Binding Password}" my:PasswordHelper.Enabled="True" />
		
		public static readonly DependencyProperty EnabledProperty =
			DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(OnPasswordEnabledPropertyChanged));

		public static bool GetEnabled(DependencyObject obj)
		{
			return (bool)obj.GetValue(EnabledProperty);
		}

		public static void SetEnabled(DependencyObject obj, bool value)
		{
			obj.SetValue(EnabledProperty, value);
		}

		
		/// <summary>
		/// Runs on any change of Enabled, whether to true or false: it loads the current attached
		/// Password into the box and subscribes the change handler.
		/// </summary>
		private static void OnPasswordEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;
			if (passwordBox != null)
			{ // Remove the handler in case it is already there
				// Removing an unsubscribed handler does nothing, so removing first leaves exactly
				// one subscription after the add below.
				passwordBox.PasswordChanged -= PasswordChanged;

				var password = GetPassword(passwordBox);
				passwordBox.Password = password;

				// Assigning Password moves the caret, so a focused box gets it put back at the end
				// and typing continues there.
				if (passwordBox.IsKeyboardFocused)
				{
					SetCaretPosToEnd(passwordBox);
				}

				passwordBox.PasswordChanged += PasswordChanged;
			}
		}

		private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{

			var passwordBox = sender as PasswordBox;
			if (passwordBox != null)
			{// Remove the handler in case it is already there
				passwordBox.PasswordChanged -= PasswordChanged;

				var newPassword = e.NewValue as string;
				passwordBox.Password = newPassword;

				if (passwordBox.IsKeyboardFocused)
				{
					SetCaretPosToEnd(passwordBox);
				}

				passwordBox.PasswordChanged += PasswordChanged;
			}
		}

		/// <summary>
		/// Copies the box's text into the attached property, whose change callback then rewrites
		/// the same text with this handler detached.
		/// </summary>
		private static void PasswordChanged(object sender, RoutedEventArgs e)
		{
			PasswordBox passwordBox = sender as PasswordBox;
			if (passwordBox != null)
			{
				SetPassword(passwordBox, passwordBox.Password);
			}
		}

		private static void SetCaretPosToEnd(PasswordBox passwordBox)
		{
			// Passes the text length (0 for null or empty) and 0; for "abc" that is 3 and 0, which
			// puts the caret after the last character.
			passwordBox.SetSelection(string.IsNullOrEmpty(passwordBox.Password) ? 0 : passwordBox.Password.Length, 0);
		}
	}
}
