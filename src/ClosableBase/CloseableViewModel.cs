/*
 * Lets a view model drive its window without holding a reference to it. Each request method raises
 * an event, and a window subscribed to the model (such as CloseableWindow) turns that event into a
 * hide, show, dialog or close action. On a model-requested close, the window writes the close
 * result back into DialogResult.
 */
using System;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ClosableBase
{
	public abstract class CloseableViewModel : ViewModelBase
	{
		public bool? DialogResult { get; set; }


		public event EventHandler WindowClosingRequest;
		public event EventHandler<EventArgs<bool?>> ClosingRequest;
		public event EventHandler HideRequest;
		public event EventHandler ShowRequest;
		public event EventHandler ShowDialogRequest;
		public event EventHandler ShowRestoreRequest;


		protected virtual void OnClosingRequest(bool? result = null)
		{
			var handler = ClosingRequest;
			handler?.Invoke(this, new EventArgs<bool?>(result));
		}

		public virtual void OnHideRequest()
		{
			var handler = HideRequest;
			handler?.Invoke(this, EventArgs.Empty);
		}

		public void OnShowRequest()
		{
			var handler = ShowRequest;
			handler?.Invoke(this, EventArgs.Empty);
		}

		public void OnShowDialogRequest()
		{
			var handler = ShowDialogRequest;
			handler?.Invoke(this, EventArgs.Empty);
		}

		public void OnShowRestoreRequest()
		{
			var handler = ShowRestoreRequest;
			handler?.Invoke(this, EventArgs.Empty);
		}

		public virtual void RaiseWindowClosingRequest()
		{
			WindowClosingRequest?.Invoke(this, EventArgs.Empty);
		}


		public ICommand HideCommand => Get<ICommand>() ?? CreateCommand(() => OnHideRequest());

		/// <summary>
		/// This command always passes false, so the close result handed to the window and stored
		/// back in DialogResult is false.
		/// </summary>
		public ICommand CloseCommand => Get<ICommand>() ?? CreateCommand(() => OnClosingRequest(false));
	}
}
