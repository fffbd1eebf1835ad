using System.Collections.Generic;
using System.Threading.Tasks;

namespace FTM.Shared.AlbumWalk.Interfaces
{
	/// <summary>A story's tap file built from its downloaded media, as the AlbumWALK player plays it.</summary>
	public interface IAlbumWalkTapFile
	{
		string MediaId { get; }

		AWTapData TapData { get; }

		/// <summary>Whether the player starts it as soon as it is shown.</summary>
		bool AutoPlay { get; set; }
	}

	/// <summary>The tap files the program holds, by the media id of each built tap.</summary>
	public interface IAlbumWalkTapFilePool
	{
		/// <summary>
		/// A tap file for the built tap of the media id, in its album, with the album's other taps
		/// (loaded when asked) and its index among them.
		/// </summary>
		IAlbumWalkTapFile CreateTemporary(string mediaId, IAWTapAlbum album, IReadOnlyList<Task<IAlbumWalkTapFile>> albumTaps, int index);

		/// <summary>Drops the tap file of the media id.</summary>
		void Clear(string mediaId);
	}
}
