/*
 * Carries out the requests of a CloseableViewModel set as DataContext. Whenever DataContext
 * changes, the window moves its handlers from the old model to the new one and turns each model
 * event into Show, ShowDialog, Hide or Close. Nothing is wired until a derived window calls
 * InitializeCloseable. By default a user close is turned into a hide, while a close requested by
 * the model first removes every subscription so the final Close goes through. Whether the thread
 * was modal at hide time is remembered, so a restore request reopens the window the same way.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace FTM.UI.Common.ClosableBase
{
	public class CloseableWindow : Window
	{
		bool _hideWindowOnClose = true;
		/// <summary>
		/// Null means there is nothing to restore; otherwise it records whether the thread was
		/// modal when the model hid the window. VisibilityChanged clears it each time the window
		/// becomes visible again.
		/// </summary>
		private bool? _restoreModalState;


		protected void InitializeCloseable(bool hideWindowOnClose = true)
		{
			SubscribeToEvents();
			_hideWindowOnClose = hideWindowOnClose;
		}

		private void SubscribeToEvents()
		{
			DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(CloseableWindow)).AddValueChanged(this, VisibilityChanged);
			DataContextChanged += OnDataContextChanged;
			Closing += CloseableWindowClosing;
		}

		private void UnsubscribeFromEvents()
		{
			DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(CloseableWindow)).RemoveValueChanged(this, VisibilityChanged);
			DataContextChanged -= OnDataContextChanged;
			Closing -= CloseableWindowClosing;
		}

		private void VisibilityChanged(object sender, EventArgs e)
		{
			if (Visibility == Visibility.Visible)
				_restoreModalState = null;
		}

		private void CloseableWindowClosing(object sender, CancelEventArgs e)
		{
			var viewModel = DataContext as CloseableViewModel;
			viewModel?.RaiseWindowClosingRequest();

			// Cancelling keeps the window alive so it can be shown again; the model was still
			// notified above.
			if (_hideWindowOnClose)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var oldModel = e.OldValue as CloseableViewModel;
			if (oldModel != null)
				UnsubscribeModel(oldModel);

			var newModel = e.NewValue as CloseableViewModel;
			if (newModel != null)
				SubscribeModel(newModel);
		}

		private void SubscribeModel(CloseableViewModel model)
		{
			model.ClosingRequest += ModelOnClosingRequest;
			model.HideRequest += ModelOnHideRequest;
			model.ShowDialogRequest += ModelOnShowDialogRequest;
			model.ShowRequest += ModelOnShowRequest;
			model.ShowRestoreRequest += ModelOnShowRestoreRequest;
		}

		private void UnsubscribeModel(CloseableViewModel model)
		{
			model.ClosingRequest -= ModelOnClosingRequest;
			model.HideRequest -= ModelOnHideRequest;
			model.ShowDialogRequest -= ModelOnShowDialogRequest;
			model.ShowRequest -= ModelOnShowRequest;
			model.ShowRestoreRequest -= ModelOnShowRestoreRequest;
		}

		private bool IsModal => ComponentDispatcher.IsThreadModal;

		private void ModelOnHideRequest(object sender, EventArgs eventArgs)
		{
			var viewModel = DataContext as CloseableViewModel;
			if (viewModel != null)
			{
				// Read before Hide so the value reflects the state while the window was still
				// shown.
				var modal = IsModal;
				Hide();
				_restoreModalState = modal;
			}
		}

		private void ModelOnShowDialogRequest(object sender, EventArgs eventArgs)
		{
			var viewModel = DataContext as CloseableViewModel;
			if (viewModel != null)
			{
				ShowDialog();
			}
		}

		private void ModelOnClosingRequest(object sender, FTM.Shared.EventArgs<bool?> eventArgs)
		{
			var action = new Action(() =>
													{
														var viewModel = DataContext as CloseableViewModel;
														if (viewModel != null)
														{
															UnsubscribeModel(viewModel);
															viewModel.DialogResult = eventArgs.Data;
														}

														// Removing the Closing handler matters: otherwise
														// the Close queued below would be cancelled and
														// turned into a hide again.
														UnsubscribeFromEvents();

														// DialogResult is assigned only while the window is
														// visible and shown as a dialog.
														if (IsVisible)
														{
															try
															{
																DialogResult = eventArgs.Data;
															}
															catch (InvalidOperationException)
															{
																// Shown modeless; there is no dialog result to set.
															}
														}

														// Close is queued rather than called directly, so it
														// runs after this handler has returned.
														Dispatcher.BeginInvoke(new Action(Close));
													});

			// The work must run on the window's dispatcher thread; from another thread, Invoke
			// blocks until it has finished.
			if (Dispatcher.Thread == Thread.CurrentThread)
				action();
			else
				Dispatcher.Invoke(action);
		}

		private void ModelOnShowRequest(object sender, EventArgs e)
		{
			// Lets a WPF window shown modeless from a Windows Forms host receive keyboard input.
			ElementHost.EnableModelessKeyboardInterop(this);
			if (DataContext is CloseableViewModel)
			{
				Show();
			}
			if (WindowState == WindowState.Minimized)
			{
				WindowState = WindowState.Normal;
			}
		}

		private void ModelOnShowRestoreRequest(object sender, EventArgs e)
		{
			// With no recorded state (never hidden by the model, or shown again since), the
			// request does nothing.
			if (_restoreModalState.HasValue)
			{
				if (_restoreModalState.Value)
				{
					ModelOnShowDialogRequest(sender, EventArgs.Empty);
				}
				else
				{
					ModelOnShowRequest(sender, EventArgs.Empty);
				}
			}
		}
	}
}
