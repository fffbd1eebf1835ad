using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared
{
	/// <summary>The media items an event or a command is about.</summary>
	public class MediaEventArgs : EventArgs
	{
		public MediaEventArgs(IList<IMedia> media)
		{
			Media = media;
		}

		public IList<IMedia> Media { get; }

		/// <summary>One media item as the list that the "SelectedMedia" state holds.</summary>
		public static IList<IMedia> MediaToList(IMedia media)
		{
			return new List<IMedia> { media };
		}
	}
}
