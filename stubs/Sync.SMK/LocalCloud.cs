// Stand-in for the TreeVault cloud's store: the accounts registered through the stand-in, kept in
// a JSON file under the user's folder (~/.ftm/cloud/accounts.json; the folder is $FTM_CLOUD where
// set), and beside them the trees uploaded with their guests (documents.json). No network. A
// password is kept as a salted SHA-256 hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Sync.SMK
{
	public class LocalAccount
	{
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public DateTime BirthDate { get; set; }
		public string Country { get; set; }
		public string State { get; set; }
		public string Language { get; set; }
		public string Salt { get; set; }
		public string PasswordHash { get; set; }
		public bool IsGuestAccount { get; set; }
		public long DocumentsDBSize { get; set; }
		public long DocumentsMediaSize { get; set; }
		/// <summary>Phone numbers, digits only with the country code first ("15550100001").</summary>
		public List<string> Phones { get; set; } = new List<string>();
		public List<string> VerifiedPhones { get; set; } = new List<string>();
		public Dictionary<string, string> PendingCodes { get; set; } = new Dictionary<string, string>();
		public bool IsTwoFactorAuthentication { get; set; }
		public int PasswordResets { get; set; }
	}

	public class LocalCloud
	{
		private readonly string _path;
		private readonly object _lock = new object();

		public LocalCloud(string folder = null)
		{
			folder = folder ?? DefaultFolder;
			_path = Path.Combine(folder, "accounts.json");
		}

		/// <summary>The folder the cloud keeps its files in.</summary>
		public string Folder => Path.GetDirectoryName(_path);

		public static string DefaultFolder
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("FTM_CLOUD");
				if (!string.IsNullOrEmpty(env))
				{
					return env;
				}
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ftm", "cloud");
			}
		}

		public LocalAccount Find(string email)
		{
			lock (_lock)
			{
				return Load<LocalAccount>(_path).FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
			}
		}

		public void Save(LocalAccount account)
		{
			lock (_lock)
			{
				var all = Load<LocalAccount>(_path).Where(a => !string.Equals(a.Email, account.Email, StringComparison.OrdinalIgnoreCase)).ToList();
				all.Add(account);
				Write(_path, all);
			}
		}

		private string DocumentsPath => Path.Combine(Folder, "documents.json");

		/// <summary>The trees in the cloud and their guests (documents.json).</summary>
		public List<LocalDocument> Documents()
		{
			lock (_lock)
			{
				return Load<LocalDocument>(DocumentsPath);
			}
		}

		/// <summary>Runs the change on the trees in the cloud and keeps them.</summary>
		public T ChangeDocuments<T>(Func<List<LocalDocument>, T> change)
		{
			lock (_lock)
			{
				var all = Load<LocalDocument>(DocumentsPath);
				T result = change(all);
				Write(DocumentsPath, all);
				return result;
			}
		}

		/// <summary>Keeps an error report as a text file in the folder's errorlogs.</summary>
		public void SaveErrorLog(string jobId, string text)
		{
			lock (_lock)
			{
				var folder = Path.Combine(Path.GetDirectoryName(_path), "errorlogs");
				Directory.CreateDirectory(folder);
				File.WriteAllText(Path.Combine(folder, (jobId ?? "none") + "-" + DateTime.UtcNow.Ticks + ".txt"), text);
			}
		}

		public static void SetPassword(LocalAccount account, string password)
		{
			account.Salt = Guid.NewGuid().ToString("N");
			account.PasswordHash = Hash(account.Salt, password);
		}

		public static bool CheckPassword(LocalAccount account, string password)
		{
			return account.PasswordHash != null && account.PasswordHash == Hash(account.Salt, password ?? string.Empty);
		}

		private static string Hash(string salt, string password)
		{
			using (var sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + ":" + password)));
			}
		}

		private static List<T> Load<T>(string path)
		{
			if (!File.Exists(path))
			{
				return new List<T>();
			}
			return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
		}

		private static void Write<T>(string path, List<T> all)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(all, Formatting.Indented));
		}
	}
}
