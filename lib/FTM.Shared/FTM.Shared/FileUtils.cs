using System.IO;
using System.Linq;

namespace FTM.Shared
{
	public static class FileUtils
	{
		/// <summary>
		/// The file of the open tree; null when no tree is open. Set by whoever opens or closes the
		/// tree.
		/// </summary>
		public static string FtmTreeDataFilePath { get; set; }

		/// <summary>Where caches that outlive a session are kept (thumbnails...): the user's settings folder's Cache.</summary>
		public static string LongTermCacheDirectory => Path.Combine(Utils.GetAppUserSettingsRootPath(), "Cache");

		public static string TempDirectory => Path.GetTempPath();

		/// <summary>The media folder of a tree: "&lt;tree&gt; Media" beside the tree file.</summary>
		public static string GetMediaDirectory(string treeFilePath)
			=> Path.Combine(Path.GetDirectoryName(Path.GetFullPath(treeFilePath)), Path.GetFileNameWithoutExtension(treeFilePath) + " Media");

		/// <summary>Shows the file in its folder (selected, on Windows).</summary>
		public static void OpenFolderAndSelectFile(string path)
		{
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
				System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + path + "\"");
			else
				Utils.OpenWithDefaultHandler(Path.GetDirectoryName(Path.GetFullPath(path)));
		}

		public static string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}

		/// <summary>A path read from an archive entry, with this system's separators and '_' for each character a file name can't hold.</summary>
		public static string GetValidatedFilePath(string path)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			return string.Join(Path.DirectorySeparatorChar.ToString(), path.Split('/', '\\').Select(p => new string(p.Select(c => invalid.Contains(c) ? '_' : c).ToArray())));
		}

		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		public static void Delete(string path)
		{
			File.Delete(path);
		}

		/// <summary>A new file name in the temporary folder, "prefix" + a unique part + extension; the file is made empty when create is true.</summary>
		public static string CreateTempFile(string prefix, string extension, bool create)
		{
			string path = Path.Combine(TempDirectory, prefix + System.Guid.NewGuid().ToString("N") + extension);
			if (create)
			{
				File.WriteAllBytes(path, new byte[0]);
			}
			return path;
		}
	}
}
