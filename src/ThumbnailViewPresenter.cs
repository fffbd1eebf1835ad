/*
 * Presenter behind the photo thumbnail. It decides which person to show, turns that person's media
 * into an image or a silhouette, and runs the photo commands through work items. SelectedPerson is
 * recomputed on every access, so each method sees the current selection. Refreshes are pushed to
 * the view when the work item activates, when the override person changes, and on media delete or
 * change events while the work item is active. Editing and adding raise
 * PersonProfilePictureChanged globally with the person's ID. IsSilhouette is state written by both
 * this class and the view, and HasPersonPhoto depends on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using FTM.Data;
using FTM.Media;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	public class ThumbnailViewPresenter : Presenter<IThumbnailView>
	{
		/// <summary>
		/// Published with global scope; the payload is a list holding the affected person's numeric
		/// ID.
		/// </summary>
		[EventPublication(EventTopicNames.PersonProfilePictureChanged, PublicationScope.Global)]
		public event EventHandler<EventArgs<IList<int>>> PersonProfilePictureChanged;

		[ServiceDependency]
		public IDataService DataService { get; set; }

		/// <summary>
		/// When set, replaces the selected person from the work item state until
		/// ClearOverridePerson runs.
		/// </summary>
		private IPerson _overridePerson;
		/// <summary>
		/// Resolution order: the root work item's selected-person state, replaced by the override
		/// person when one is set. If the result is PersonID.None, the data service's current
		/// person is used. The person is looked up again on every read.
		/// </summary>
		internal IPerson SelectedPerson
		{
			get
			{
				var personID = ID.Get<PersonID>(WorkItem.RootWorkItem.State[StateNames.SelectedPerson]);
				if (_overridePerson != null)
				{
					personID = _overridePerson.ID;
				}
				if (personID == PersonID.None)
				{
					personID = DataService.CurrentPerson;
				}
				return DataService.People.Get(personID);
			}
		}

		/// <summary>
		/// True only when the person has a photo whose file is an image or tap file, or is a
		/// thumbnail-only cropped media, and a silhouette is not currently shown.
		/// </summary>
		internal bool HasPersonPhoto
		{
			get
			{
				if (SelectedPerson?.Photo != null &&
				    (FTM.Shared.ImageUtils.IsImage(SelectedPerson.Photo.Filename) ||
				     FTM.Shared.ImageUtils.IsTap(SelectedPerson.Photo.Filename) ||
				     ((SelectedPerson.Photo as IFtmCroppedMedia)?.HasThumbnailOnly ?? false)))
					return IsSilhouette == false;
				return false;
			}
		}

		/// <summary>
		/// False when the media manager is not an IFtmMediaManager.
		/// </summary>
		internal bool HasAnyImageMedia => (DataService.Media as IFtmMediaManager)?.HasImages ?? false;

		/// <summary>
		/// Set by the view's UpdatePersonMedia and by UpdatePersonPhoto below, and cleared on work
		/// item activation.
		/// </summary>
		internal bool IsSilhouette { get; set; }

		/// <summary>
		/// The Activated subscription is paired with the removal in OnTearingDown, so the handler
		/// is not left attached after teardown.
		/// </summary>
		public override void OnBuiltUp(string id)
		{
			WorkItem.Activated += WorkItem_Activated;
			base.OnBuiltUp(id);
		}

		public override void OnTearingDown()
		{
			WorkItem.Activated -= WorkItem_Activated;
			base.OnTearingDown();
		}
		#region Media event handlers

		/// <summary>
		/// Handles both deletion topics. Events are ignored unless this work item is active. When
		/// the person's photo is gone, the refresh yields a silhouette.
		/// </summary>
		[EventSubscription(EventTopicNames.MediaDeleted, ThreadOption.UserInterface)]
		[EventSubscription(EventTopicNames.MediaLinkDeleted, ThreadOption.UserInterface)]
		public void OnMediaDeleted(object sender, MediaEventArgs args)
		{
			if (WorkItem.Status != WorkItemStatus.Active)
				return;

			UpdatePersonPhoto(SelectedPerson.Photo);
		}
		#endregion

		/// <summary>
		/// Enables the command when media exist but it is disabled. The resolved person, including
		/// any override, is written to root state so the command acts on the same person. The
		/// images-only and hide-tap flags are set only inside the VolatileState block around the
		/// call.
		/// </summary>
		internal void LinkAndAddPhoto()
		{
			if (DataService.Media.Count > 0 && WorkItem.Commands[CommandNames.AddOrLinkToExistingPicture].Status == Microsoft.Practices.CompositeUI.Commands.CommandStatus.Disabled)
			{
				WorkItem.Commands[CommandNames.AddOrLinkToExistingPicture].Status = Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;
			}
			WorkItem.RootWorkItem.State[StateNames.SelectedPerson] = SelectedPerson;
			using (new VolatileState(WorkItem.State))
			{
				WorkItem.State[StateNames.MediaImagesOnly] = true;
				WorkItem.State["FindMediaDialogHideTapFiles"] = true;
				WorkItem.Commands[CommandNames.AddOrLinkToExistingPicture].Execute();
			}
		}

		#region Media event handlers

		/// <summary>
		/// Ignores changes this presenter raised itself, and any change while the work item is
		/// inactive.
		/// </summary>
		[EventSubscription(EventTopicNames.MediaChanged, ThreadOption.UserInterface)]
		public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs, bool>> args)
		{
			if (sender == this || WorkItem.Status != WorkItemStatus.Active)
				return;

			UpdatePersonPhoto(SelectedPerson.Photo);
		}
		#endregion

		/// <summary>
		/// After the add command runs, other views are told that this person's picture may have
		/// changed.
		/// </summary>
		internal void AddPhoto()
		{
			WorkItem.Commands[CommandNames.AddNewPicture].Execute();

			// Update Thumbnail Photo
			if (SelectedPerson != null)
			{
				PersonProfilePictureChanged.Raise(this, new EventArgs<IList<int>>(new List<int> { (int)SelectedPerson.ID }));
			}
		}

		/// <summary>
		/// Same flow as LinkAndAddPhoto but with the link-only command, and tap files are not
		/// hidden.
		/// </summary>
		internal void LinkToPhoto()
		{
			if (DataService.Media.Count > 0 && WorkItem.Commands[CommandNames.LinkToExistingPicture].Status == Microsoft.Practices.CompositeUI.Commands.CommandStatus.Disabled)
			{
				WorkItem.Commands[CommandNames.LinkToExistingPicture].Status = Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;
			}
			WorkItem.RootWorkItem.State[StateNames.SelectedPerson] = SelectedPerson;
			using (new VolatileState(WorkItem.State))
			{
				WorkItem.State[StateNames.MediaImagesOnly] = true;
				WorkItem.Commands[CommandNames.LinkToExistingPicture].Execute();
			}
		}

		internal void UnlinkPhoto()
		{
			WorkItem.Commands[CommandNames.DoNotShowPicture].Execute();
		}

		/// <summary>
		/// Works on the active work item from the activation service. The person's photo is wrapped
		/// as a media list and put into that work item's state. isMediaItem is true when the list
		/// holds any non-null item, and the multi-item flag passed to ChangeStatus also needs more
		/// than one entry.
		/// </summary>
		internal void ViewPhoto()
		{
			var narrativeWorkspace = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
			var dataService = WorkItem.Services.Get<IDataService>();

			using (new VolatileState(narrativeWorkspace.State))
			{
				var personMediaList = MediaEventArgs.MediaToList(dataService.Media.Get(SelectedPerson.Photo.ID));
				var isMediaItem = personMediaList?.Any(x => x != null) ?? false;
				narrativeWorkspace.State["SelectedMedia"] = personMediaList;
				narrativeWorkspace.State["MediaAllowLinking"] = true;

				Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.ViewDetails", null);
				MediaCommands.ChangeStatus(narrativeWorkspace, dataService.IsReadOnly, isMediaItem, isMediaItem, isMediaItem && personMediaList.Count > 1, false, false, false, true, false, false);

				narrativeWorkspace.Commands[CommandNames.MediaViewDetails].Execute();
			}
		}

		/// <summary>
		/// Skips silhouettes and a missing person. The EditCropMedia workflow flag is cleared in
		/// finally, even if the crop command throws. The change event is raised only after the
		/// command returns normally.
		/// </summary>
		internal void EditPhoto()
		{
			if (SelectedPerson == null || IsSilhouette)
				return;

			var narrativeWorkspace = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
			if (narrativeWorkspace == null)
				return;

			narrativeWorkspace.State[StateNames.WorkFlow] = "EditCropMedia";

			narrativeWorkspace.State["SelectedMedia"] = SelectedPerson.Photo;
			narrativeWorkspace.State["SelectedMediaContainer"] = SelectedPerson;

			try
			{
				narrativeWorkspace.Commands[CommandNames.MediaCropViewer].Execute();
			}
			finally
			{
				narrativeWorkspace.State[StateNames.WorkFlow] = null;
			}

			PersonProfilePictureChanged.Raise(this, new EventArgs<IList<int>>(new List<int> { (int)SelectedPerson.ID }));
		}

		/// <summary>
		/// Null media gives a null image, which UpdatePersonPhoto treats as a silhouette case and
		/// the view treats as a warning case.
		/// </summary>
		internal Image GetPersonImage(IMedia media)
		{
			return media?.GetMediaImage();
		}

		/// <summary>
		/// Female and male get their own silhouettes; any other sex value gets the unknown one.
		/// </summary>
		internal Image GetSilhouette()
		{
			if (SelectedPerson.Sex is Sex.Female)
			{
				return GlobalResources.female_pink;
			}
			if (SelectedPerson.Sex is Sex.Male)
			{
				return GlobalResources.male_blue;
			}
			return GlobalResources.silhouette_unknown;
		}

		/// <summary>
		/// Null media means a silhouette. Otherwise the image is loaded, and if loading returns
		/// null the view warns and substitutes a silhouette itself.
		/// </summary>
		private void UpdatePersonPhoto(IMedia media)
		{
			IsSilhouette = media is null;
			var photo = !IsSilhouette ? GetPersonImage(media) : GetSilhouette();

			View.UpdatePersonPhoto(photo);
		}

		/// <summary>
		/// Clears the silhouette flag so the view's UpdatePersonMedia can decide it again for the
		/// current person.
		/// </summary>
		private void WorkItem_Activated(object sender, EventArgs args)
		{
			IsSilhouette = false;
			if (SelectedPerson != null)
			{
				View.UpdatePersonMedia(SelectedPerson.Photo);
			}
		}

		/// <summary>
		/// The refresh reads SelectedPerson, which now resolves to the override.
		/// </summary>
		internal void SetOverridePerson(IPerson person)
		{
			_overridePerson = person;
			// Update Thumbnail Photo
			View.UpdatePersonMedia(SelectedPerson.Photo);
		}

		internal void ClearOverridePerson()
		{
			_overridePerson = null;
			// Update Thumbnail Photo
			View.UpdatePersonMedia(SelectedPerson.Photo);
		}
	}
}
