/*
 * Defines bit flags that say which groups of program settings changed. Each member is its own
 * single bit, so several changes combine with | into one value.
 */
using System;

namespace FTM.Shared
{
	/// <summary>What the Options dialog changed; published with the "ProgramSettingsChanged" event.</summary>
	public class ProgramSettingsInfoChanged
	{
		[Flags]
		public enum SettingsChanged
		{
			/// <summary>
			/// None means no change. The members use bits 0 to 19, so any combination fits in an
			/// int; for example, Color | Refresh is 1 + 32768 = 32769.
			/// </summary>
			None = 0,
			Color = 1 << 0,
			ColorScheme = 1 << 1,
			ControPanelColor = 1 << 2,
			DisplayChanged = 1 << 3,
			DisplayColors = 1 << 4,
			DisplayFactText = 1 << 5,
			FFShortcut = 1 << 6,
			FactList = 1 << 7,
			HideTagPrivateData = 1 << 8,
			LookAndFeel = 1 << 9,
			NameOptions = 1 << 10,
			PeopleListMiniNav = 1 << 11,
			PlaceList = 1 << 12,
			ReferenceNumber = 1 << 13,
			Reformat = 1 << 14,
			Refresh = 1 << 15,
			SYSTEMREADONLY = 1 << 16,
			SearchInformation = 1 << 17,
			ToolbarAndMenus = 1 << 18,
			TooltipWarning = 1 << 19
		}
	}
}
