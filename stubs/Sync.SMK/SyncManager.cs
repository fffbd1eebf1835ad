// Stand-in for FTM.Sync.Composite.SyncManager, the media part of the cloud sync engine: plain and
// local, no network. The cloud's copy of a media file is kept in the local cloud's folder
// (<cloud>/media/<file name>); a download copies it into the tree's media folder. A download that
// fails is recorded with its HTTP status in <cloud>/failed-media.json (a missing cloud copy is
// 404 Not Found, an unreadable one 503), and those records are the failed media.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using FTM.Data.DF.Sync.DataObjects;
using FTM.Shared;
using Newtonsoft.Json;

namespace FTM.Sync.Composite
{
	public class SyncManager
	{
		private class FailedMedia
		{
			public long Id { get; set; }
			public long FtmMediaId { get; set; }
			public string FileName { get; set; }
			public HttpStatusCode? HttpStatus { get; set; }
		}

		/// <summary>One media download, run by Execute.</summary>
		public class DownloadMediaCommand
		{
			private readonly SyncManager _owner;
			private readonly MediaEntity _media;
			private readonly CancellationToken _token;

			internal DownloadMediaCommand(SyncManager owner, MediaEntity media, CancellationToken token)
			{
				_owner = owner;
				_media = media;
				_token = token;
			}

			/// <summary>Downloads the file; the caller reads the outcome from the media's Status.</summary>
			public void Execute()
			{
				if (!_token.IsCancellationRequested)
					_owner.Download(_media);
			}
		}

		private readonly object _lock = new object();
		private readonly string _failedFile;
		private readonly string _cloudMedia;
		private readonly string _mediaDirectory;

		/// <param name="cloudFolder">The local cloud's folder (Sync.SMK.LocalCloud.Folder).</param>
		/// <param name="mediaDirectory">The open tree's media folder, where downloads go.</param>
		public SyncManager(string cloudFolder, string mediaDirectory)
		{
			_failedFile = Path.Combine(cloudFolder, "failed-media.json");
			_cloudMedia = Path.Combine(cloudFolder, "media");
			_mediaDirectory = mediaDirectory;
		}

		/// <summary>Raised for each media file downloaded: its file name, tree media ID and local path.</summary>
		public event EventHandler<EventArgs<Tuple<string, long?, string>>> SyncMediaItemDownloaded;

		/// <summary>Raised with the sync IDs of media removed from the tree (the stand-in removes none).</summary>
		public event EventHandler<EventArgs<IEnumerable<int>>> SyncMediaItemsLocalyRemoved;

		/// <summary>Downloads a media file of the tree; on failure it is recorded among the failed media.</summary>
		public bool DownloadMedia(long ftmMediaId, string fileName)
		{
			lock (_lock)
			{
				List<FailedMedia> failed = Load();
				FailedMedia record = failed.FirstOrDefault(f => f.FtmMediaId == ftmMediaId);
				if (record == null)
				{
					record = new FailedMedia { Id = failed.Count == 0 ? 1 : failed.Max(f => f.Id) + 1, FtmMediaId = ftmMediaId, FileName = Path.GetFileName(fileName) };
					failed.Add(record);
				}
				bool done = Copy(record);
				if (done)
					failed.Remove(record);
				Save(failed);
				return done;
			}
		}

		public IEnumerable<MediaEntity> GetFailedMedia()
		{
			lock (_lock)
				return Load().Select(f => new MediaEntity { Id = f.Id, FtmMediaId = f.FtmMediaId, Status = MediaStatus.NotDownloaded }).ToList();
		}

		/// <summary>The HTTP status of the last failed download of the media, or null.</summary>
		public HttpStatusCode? GetLastHttpStatusCode(long ftmMediaId)
		{
			lock (_lock)
				return Load().FirstOrDefault(f => f.FtmMediaId == ftmMediaId)?.HttpStatus;
		}

		public DownloadMediaCommand CreateDownloadMediaCommand(MediaEntity media, CancellationToken token)
			=> new DownloadMediaCommand(this, media, token);

		/// <summary>Downloads the media again, in order, raising SyncMediaItemDownloaded for each one downloaded.</summary>
		public void RetryMediaItems(List<MediaEntity> items)
		{
			foreach (MediaEntity media in items)
			{
				string fileName = Download(media);
				if (media.Status == MediaStatus.Downloaded)
					SyncMediaItemDownloaded.Raise(this, Tuple.Create(fileName, media.FtmMediaId, Path.Combine(_mediaDirectory, fileName)));
			}
		}

		/// <summary>Downloads a failed media file again; returns its file name.</summary>
		private string Download(MediaEntity media)
		{
			FailedMedia record;
			lock (_lock)
				record = Load().FirstOrDefault(f => f.Id == media.Id);
			if (record != null && DownloadMedia(record.FtmMediaId, record.FileName))
				media.Status = MediaStatus.Downloaded;
			return record?.FileName;
		}

		/// <summary>Copies the cloud copy into the media folder; else records the HTTP status of the failure.</summary>
		private bool Copy(FailedMedia record)
		{
			string source = Path.Combine(_cloudMedia, record.FileName);
			string target = Path.Combine(_mediaDirectory, record.FileName);
			if (!File.Exists(source))
			{
				record.HttpStatus = HttpStatusCode.NotFound;
				return false;
			}
			try
			{
				Directory.CreateDirectory(_mediaDirectory);
				File.Copy(source, target, true);
			}
			catch (IOException)
			{
				record.HttpStatus = HttpStatusCode.ServiceUnavailable;
				return false;
			}
			return true;
		}

		private List<FailedMedia> Load()
			=> File.Exists(_failedFile) ? JsonConvert.DeserializeObject<List<FailedMedia>>(File.ReadAllText(_failedFile)) : new List<FailedMedia>();

		private void Save(List<FailedMedia> failed)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_failedFile));
			File.WriteAllText(_failedFile, JsonConvert.SerializeObject(failed));
		}
	}
}
