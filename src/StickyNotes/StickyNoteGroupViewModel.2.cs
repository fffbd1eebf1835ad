/*
 * Holds the sticky notes of one person for a popup and keeps them in step with that person's
 * sticky note manager. Load binds the model to a container: it subscribes to the manager's events
 * and builds the note list newest first. Update events for the same person are applied on the
 * dispatcher thread captured at construction, removing, refreshing or inserting note view models.
 * Count events are used to report how many notes were not received while the subscription is
 * expired. Release, or the next Load, detaches from the previous manager's events.
 */
using MyFamily.Shared;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using InstallerLib.Common;
using FTM.Shared.ViewModels;
using System.Collections.ObjectModel;
using MyFamily.Shared.Interfaces;
using FTM.Shared.Synch.ObjectsWithPhotos;
using Microsoft.Practices.CompositeUI.EventBroker;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using FTM.Shared.Services.Subscription;
using System.Windows.Controls;
using System;
using System.Linq;
using System.Collections.Generic;

namespace FTM.UI.Common.StickyNotes
{
	public class StickyNoteGroupViewModel : FTM.Shared.ViewModels.ViewModelBase
	{
		IStickyNoteContainer _stickyNoteContainer;
		private IUserProfileService _userProfileService;
		/// <summary>
		/// Captured in the constructor, so the model must be created on the UI thread that owns the
		/// bound collection.
		/// </summary>
		private Dispatcher _dispatcher;
		private WorkItem _workItem;

		public StickyNoteGroupViewModel(WorkItem workItem)
		{
			StickyNotes = new ObservableCollection<StickyNoteViewModel>();
			var cloudSyncService = workItem.Services.Get<ICloudSyncService>();
			_userProfileService = cloudSyncService?.GetUserProfileService();
			_workItem = workItem;
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		public string AttachedToPersonName
		{
			get => Get<string>();
			private set => Set(value);
		}

		public ObservableCollection<StickyNoteViewModel> StickyNotes
		{
			get => Get<ObservableCollection<StickyNoteViewModel>>();
			private set => Set(value);
		}

		/// <summary>
		/// Throws if read before Load has stored a container.
		/// </summary>
		public int RelatedPersonId => _stickyNoteContainer.PersonId;

		/// <summary>
		/// Not raised on collection changes. Load raises it explicitly after rebuilding the list.
		/// </summary>
		public bool HasAnyVisibleStickyNotes => StickyNotes.Count > 0;

		public void Load(IStickyNoteContainer stickyNoteContainer)
		{
			if (stickyNoteContainer == null)
				throw new ArgumentNullException(nameof(stickyNoteContainer));

			// Detaches from the previously loaded container before the new one is subscribed, so
			// reloading does not double the handlers.
			Unsubscribe();

			stickyNoteContainer.StickyNoteManager.StickyNotesUpdated += OnStickyNotesUpdated;
			stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged += OnPersonStickyNoteCountChanged;

			AttachedToPersonName = stickyNoteContainer.Name.ToString();
			
			var notes = stickyNoteContainer.GetStickyNotes();
			if (StickyNotes.Count > 0)
				StickyNotes.Clear();

			foreach (var note in notes.OrderByDescending(i => i.Date))
			{
				StickyNotes.Add(new StickyNoteViewModel(_workItem, note, stickyNoteContainer));
			}
			
			RaisePropertyChanged(nameof(HasAnyVisibleStickyNotes));

			// Stored last, so the Unsubscribe call above still sees the previous container.
			_stickyNoteContainer = stickyNoteContainer;
		}

		private void OnPersonStickyNoteCountChanged(object sender, PersonStickyNoteCountChangedEventArgs e)
		{
			if (e.PersonID == (PersonID)_stickyNoteContainer.PersonId)
			{
				if (IsSubscriptionExprired)
				{
					// The difference between the manager's count and the notes this container
					// returns; for example, 7 reported and 4 held gives 3.
					UnreceivedStickyNotes = e.Count - _stickyNoteContainer.GetStickyNoteCount();
				}

				RaisePropertyChanged(nameof(IsSubscriptionExprired));
			}
		}

		private void OnStickyNotesUpdated(object sender, StickyNotesUpdatedEventArgs e)
		{
			if (e.PersonID != (PersonID)_stickyNoteContainer.PersonId)
				return;

			if (!_dispatcher.CheckAccess())
			{
				// Re-enters this handler on the UI thread and returns, so the collection is
				// changed only on its owning thread.
				_dispatcher.InvokeAsync(() => OnStickyNotesUpdated(sender, e));
				return;
			}

			if (e.DeletedIds?.Count > 0)
			{
				foreach (var id in e.DeletedIds)
				{
					var note = StickyNotes.FirstOrDefault(n => n.Id == id);
					if (note != null)
						StickyNotes.Remove(note);
				}
			}

			if (e.Updated?.Count > 0)
			{
				foreach (var item in e.Updated)
				{
					var note = StickyNotes.FirstOrDefault(n => n.Id == item.ID);
					note?.Update(item);
				}
			}

			if (e.Added?.Count > 0)
			{
				foreach (var note in e.Added)
				{
					// Each added note goes to index 0 to keep newest first. Added notes [A, B] end
					// up as B, A, then the older ones.
					StickyNotes.Insert(0, new StickyNoteViewModel(_workItem, note, _stickyNoteContainer));
				}
			}

			RaisePropertyChanged(nameof(IsSubscriptionExprired));
		}

		public void OnPersonNameChanged()
		{
			AttachedToPersonName = _stickyNoteContainer.Name.ToString();
		}

		/// <summary>
		/// False when there is no user profile service.
		/// </summary>
		public bool IsSubscriptionExprired => _userProfileService?.IsExpired == true;

		/// <summary>
		/// Gets the Subscription link clicked command.
		/// </summary>
		public ICommand SubscriptionExpiredLearMoreCommand
		{
			get =>
				Get<ICommand>() ?? CreateCommand(() =>
				{
					SubscriptionExpiredLearMoreExecuted?.Invoke(this, EventArgs.Empty);
				});
		}

		public int UnreceivedStickyNotes
		{
			get => Get<int>();
			private set => Set(value);
		}

		public event EventHandler SubscriptionExpiredLearMoreExecuted;

		private void Unsubscribe()
		{
			if (_stickyNoteContainer != null)
			{
				_stickyNoteContainer.StickyNoteManager.PersonStickyNoteCountChanged -= OnPersonStickyNoteCountChanged;
				_stickyNoteContainer.StickyNoteManager.StickyNotesUpdated -= OnStickyNotesUpdated;
			}
		}

		public void Release()
		{
			// The container reference is kept, so RelatedPersonId still works after release.
			Unsubscribe();

			AttachedToPersonName = null;
			StickyNotes.Clear();
		}
	}
}
