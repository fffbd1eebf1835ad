// Stand-in for Sync.SMK's AlbumWALK gallery: the signed-in account's albums and stories are
// local, the folders of <cloud folder>/albumwalk/<e-mail>/ (an album a folder, a story a media
// file in it, played and shown as its own thumbnail, in name order). Downloading a story's media
// copies its files to the temporary folder's AlbumWalk. No network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared.AlbumWalk;
using FTM.Shared.Controls;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK.AlbumWalk
{
	public interface IAlbumWalkGalleryCloudService
	{
		Task<IList<IAWTapAlbum>> GetAlbums(CancellationToken cancellationToken);

		/// <summary>Writes the media (or its thumbnail) to the stream; fails with HttpApiException 404 when there is none.</summary>
		Task DownloadAlbumWalkMediaAsync(string mediaId, bool thumbnail, Stream stream, IProgress<HttpProgressEventArgs> progress, CancellationToken cancellationToken);

		/// <summary>Downloads the media to the temporary folder's AlbumWalk; whether all came, and whether it was cancelled.</summary>
		Task<(bool, bool)> DownloadMediaParallel(IList<(string mediaId, string fileName, bool isVideo)> media, CancellationToken cancellationToken);
	}

	public class LocalAWTapAlbum : IAWTapAlbum
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public DateTime CreationDate { get; set; }

		public DateTime ModificationDate { get; set; }

		public IList<AWTapData> Taps { get; set; } = new List<AWTapData>();
	}

	public class LocalAlbumWalkGalleryCloudService : IAlbumWalkGalleryCloudService
	{
		private readonly string _root;

		public LocalAlbumWalkGalleryCloudService(LocalCloud cloud, string email)
		{
			_root = Path.Combine(cloud.Folder, "albumwalk", email);
		}

		public static string DownloadFolder => Path.Combine(Path.GetTempPath(), "AlbumWalk");

		public async Task<IList<IAWTapAlbum>> GetAlbums(CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			if (!Directory.Exists(_root))
				return new List<IAWTapAlbum>();
			return Directory.GetDirectories(_root).OrderBy(d => d, StringComparer.OrdinalIgnoreCase).Select(d => (IAWTapAlbum)new LocalAWTapAlbum
			{
				Id = Path.GetFileName(d),
				Name = Path.GetFileName(d),
				CreationDate = Directory.GetCreationTime(d),
				ModificationDate = Directory.GetLastWriteTime(d),
				Taps = Directory.GetFiles(d).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => Tap(d, f)).ToList()
			}).ToList();
		}

		private static AWTapData Tap(string album, string file)
		{
			string id = Path.GetFileName(album) + "/" + Path.GetFileName(file);
			return new AWTapData
			{
				TapFile = new AWTapFile
				{
					ServerId = id,
					Name = Path.GetFileNameWithoutExtension(file),
					CreationDate = File.GetCreationTime(file),
					ModificationDate = File.GetLastWriteTime(file),
					ThumbnailMediaId = id
				},
				Media = new List<(string, string, bool)> { (id, Path.GetFileName(file), IsVideo(file)) }
			};
		}

		private static bool IsVideo(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".mp4" || ext == ".mov" || ext == ".avi" || ext == ".wmv";
		}

		private string PathOf(string mediaId)
		{
			string path = Path.Combine(_root, mediaId.Replace('/', Path.DirectorySeparatorChar));
			if (!File.Exists(path))
				throw new HttpApiException(404, "Media not found: " + mediaId);
			return path;
		}

		public async Task DownloadAlbumWalkMediaAsync(string mediaId, bool thumbnail, Stream stream, IProgress<HttpProgressEventArgs> progress, CancellationToken cancellationToken)
		{
			using (var file = File.OpenRead(PathOf(mediaId)))
				await file.CopyToAsync(stream, 81920, cancellationToken);
		}

		public async Task<(bool, bool)> DownloadMediaParallel(IList<(string mediaId, string fileName, bool isVideo)> media, CancellationToken cancellationToken)
		{
			Directory.CreateDirectory(DownloadFolder);
			try
			{
				foreach (var m in media)
				{
					cancellationToken.ThrowIfCancellationRequested();
					using (var source = File.OpenRead(PathOf(m.mediaId)))
					using (var target = File.Create(Path.Combine(DownloadFolder, m.fileName)))
						await source.CopyToAsync(target, 81920, cancellationToken);
				}
				return (true, false);
			}
			catch (OperationCanceledException)
			{
				return (false, true);
			}
			catch (HttpApiException)
			{
				return (false, false);
			}
		}
	}
}

namespace Sync.SMK.Utils
{
	public static class AlbumWalkUtils
	{
		/// <summary>
		/// Builds the story's tap file from its media, downloaded through the given action; gives
		/// the media id of the built tap (the story's server id), null when cancelled.
		/// </summary>
		public static async Task<string> CreateTapFileFromAWTapData(AWTapData data,
			Func<IList<(string mediaId, string fileName, bool isVideo)>, IProgressCallback, int, CancellationToken, Task<ValueTuple<bool, bool>>> downloadMedia,
			IProgressCallback progress, int current, CancellationToken cancellationToken)
		{
			var (succeeded, cancelled) = await downloadMedia(data.Media, progress, current, cancellationToken);
			if (cancelled || cancellationToken.IsCancellationRequested)
				return null;
			if (!succeeded)
				throw new IOException("The story's media could not be downloaded: " + data.TapFile.ServerId);
			return data.TapFile.ServerId;
		}
	}
}
