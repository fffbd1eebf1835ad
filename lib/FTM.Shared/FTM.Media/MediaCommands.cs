/*
 * Turns the caller's permission flags into the enabled or disabled status of five media commands
 * of a CompositeUI work item, one Set call per command.
 */
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;

namespace FTM.Media
{
	/// <summary>The status of the media commands of a work item, for the media it is about to show.</summary>
	public static class MediaCommands
	{
		public static void ChangeStatus(WorkItem workItem, bool isReadOnly, bool hasMedia, bool canEdit, bool hasMore,
			bool canAdd, bool canLink, bool canUnlink, bool canViewDetails, bool canCategorize, bool canPrint)
		{
			Set(workItem, CommandNames.MediaViewDetails, canViewDetails);
			// Cropping, adding, linking and unlinking also need isReadOnly to be false, while
			// viewing details follows its own flag alone.
			Set(workItem, CommandNames.MediaCropViewer, canEdit && !isReadOnly);
			Set(workItem, CommandNames.AddNewPicture, canAdd && !isReadOnly);
			Set(workItem, CommandNames.LinkToExistingPicture, canLink && !isReadOnly);
			Set(workItem, CommandNames.DoNotShowPicture, canUnlink && !isReadOnly);
		}

		private static void Set(WorkItem workItem, string name, bool enabled)
		{
			workItem.Commands[name].Status = enabled ? CommandStatus.Enabled : CommandStatus.Disabled;
		}
	}
}
