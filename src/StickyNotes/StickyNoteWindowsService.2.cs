/*
 * Keeps at most one sticky note popup open per person id and closes popups in response to
 * application events. Show either moves and activates an existing popup, or builds a new popup
 * with a StickyNoteGroupViewModel. The new popup is registered and shown only if the person has
 * notes. A popup closes itself when its last note is removed, and its Closed handler removes it
 * from the dictionary and detaches the handlers. Closing the database or turning off the
 * ShowStickyNotes setting closes all popups.
 */
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared;
using FTM.Shared.Controls;
using System.ComponentModel;
using System.Windows;
using FTM.UI.WindowCustomizer;
using System;
using System.Collections.Specialized;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace FTM.UI.Common.StickyNotes
{
	public class StickyNoteWindowsService : IStickyNoteWindowsService
	{
		WorkItem _workItem;
		/// <summary>
		/// Keyed by person id. Entries are added only in Show and removed only in Popup_Closed.
		/// </summary>
		Dictionary<int, StickyNotesPopup> _openedWindows = new Dictionary<int, StickyNotesPopup>();

		public StickyNoteWindowsService(WorkItem workItem)
		{
			_workItem = workItem;

			// Subscribes through the weak event manager, and only for the ShowStickyNotes
			// property.
			PropertyChangedEventManager.AddHandler(FTM.Shared.Settings.Default, OnSettingsChanged, nameof(FTM.Shared.Settings.Default.ShowStickyNotes));
		}

		[EventSubscription("FtmDatabaseClosing", ThreadOption = ThreadOption.UserInterface)]
		public void OnDatabaseClosing(object sender, EventArgs e)
		{
			CloseAll();
		}

		[EventSubscription("PersonDeleted", ThreadOption = ThreadOption.UserInterface)]
		public void OnPersonDeleted(object sender, FTM.Shared.EventArgs<MyFamily.Shared.Interfaces.PersonData> e)
		{
			if (_openedWindows.ContainsKey((int)e.Data.ID))
			{
				_openedWindows[(int)e.Data.ID].Close();
			}
		}

		[EventSubscription("PersonNameChanged", ThreadOption = ThreadOption.UserInterface)]
		public void HandlePersonNameChanged(object sender, FTM.Shared.EventArgs<IPerson> e)
		{
			if (_openedWindows.ContainsKey((int)e.Data.ID))
			{
				_openedWindows[(int)e.Data.ID]?.OnPersonNameChanged();
			}
		}

		void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!FTM.Shared.Settings.Default.ShowStickyNotes)
				CloseAll();
		}

		public void CloseAll()
		{
			// Copies the values first, because each Close runs Popup_Closed, which removes entries
			// from the dictionary during the loop.
			foreach (var window in _openedWindows.Values.ToArray())
			{
				window.Close();
			}
		}

		public void Show(IStickyNoteContainer stickyNoteContainer, Point position)
		{
			if (_openedWindows.ContainsKey(stickyNoteContainer.PersonId))// is already opend
			{
				var currentPopup = _openedWindows[stickyNoteContainer.PersonId];
				currentPopup.Left = position.X;
				currentPopup.Top = position.Y;
				currentPopup.Activate();
				return;
			}

			var popup = new StickyNotesPopup();
			popup.Closed += Popup_Closed;
			popup.Left = position.X;
			popup.Top = position.Y;
			var viewModel = new StickyNoteGroupViewModel(_workItem);

			viewModel.SubscriptionExpiredLearMoreExecuted += ViewModel_SubscriptionExpiredExecuted;
			viewModel.Load(stickyNoteContainer);
			popup.DataContext = viewModel;
		
			// With no notes, the popup and view model are neither registered nor shown, and the
			// view model stays subscribed to its manager.
			if (viewModel.StickyNotes.Count > 0)
			{
				NotifyCollectionChangedEventHandler onStickyNotesChanged = null;
				onStickyNotesChanged = (sender, e) =>
				{
					// When the last note is removed, the handler detaches itself. The close is
					// queued through the dispatcher rather than run inside the collection change.
					if (viewModel.StickyNotes.Count == 0)
					{
						viewModel.StickyNotes.CollectionChanged -= onStickyNotesChanged;
						if (popup.IsVisible)
							popup.Dispatcher.BeginInvoke((Action)popup.Close);
					}
				};
				viewModel.StickyNotes.CollectionChanged += onStickyNotesChanged;
				_openedWindows[stickyNoteContainer.PersonId] = popup;
				popup.Show();
			}
		}

		private void ViewModel_SubscriptionExpiredExecuted(object sender, EventArgs e)
		{
			try
			{
				// Opens the account manager on its subscription view, owned by the main form. Any
				// exception from this is discarded.
				var treeVaultAccountManager = new TreeVaultAccountManager(_workItem, TreeVaultManagerView.Subscription);
				treeVaultAccountManager.SetOwner(FTMApplicationContext.Instance.MainForm);
				treeVaultAccountManager.ShowDialog();
			}
			catch
			{
			}
		}

		private void Popup_Closed(object sender, EventArgs e)
		{
			var popup = (sender as StickyNotesPopup);
			var viewModel = (popup.DataContext as StickyNoteGroupViewModel);
			viewModel.SubscriptionExpiredLearMoreExecuted -= ViewModel_SubscriptionExpiredExecuted;
			// Uses the view model's person id, which is the same key Show registered the popup
			// under.
			_openedWindows.Remove(viewModel.RelatedPersonId);
			popup.Closed -= Popup_Closed;
		}
	}
}
