// Stand-in for Sync.SMK's cloud service: sign-in, profile and the cloud pages, plain and local.
// An account registered through SSORegisterAsync can sign in with its password; a wrong
// password or an unknown e-mail fails with the SSO IncorrectPassword error (HTTP 400). Sign-in
// state is in memory. The cloud pages are addresses under LocationProvider's base address on this
// machine. An error report is kept as a file in the cloud folder's errorlogs. A sign-in gives a
// new session token (kept in memory), renewed by UpdateSessionToken and dropped at sign-out. No
// network.
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.SSO.Model;
using Sync.SMK.SSO.Services;

namespace Sync.SMK
{
	public interface ICloudSyncService
	{
		bool IsLoggedIn { get; }

		string UserEmail { get; }

		/// <summary>The signed-in account's id (its e-mail here).</summary>
		string Id { get; }

		bool InMaintenance { get; }

		bool SuppressIsExpiredNotification { get; }

		event EventHandler<LoginStateChangedArgs> LoginStateChanged;

		Task SSOLoginAsync(string email, SecureString password, CancellationToken cancellationToken);

		Task SSOLoginAsync(string email, string password, CancellationToken cancellationToken);

		Task SSORegisterAsync(string email, string firstName, string lastName, string password, DateTime birthDate,
			string country, string state, string phone, string language, CancellationToken cancellationToken);

		Task SSOLogoutAsync();

		IUserProfileService GetUserProfileService();

		/// <summary>Sends the error log of a cloud job, with the optional SQL error, message and stack trace.</summary>
		Task SendErrorLog(string jobId, long? sqlError = null, string message = null, string stackTrace = null);

		ISSOUserProfile SSOGetUserProfileService();

		ISSOUserProfile SSOGetNewUserProfileService();

		/// <summary>The signed-in account's trees in the cloud.</summary>
		IDocumentsCloudService Documents { get; }

		/// <summary>The AlbumWALK gallery of the signed-in account; null when no one is signed in.</summary>
		AlbumWalk.IAlbumWalkGalleryCloudService AlbumWalkGallery { get; }

		ICloudStateReporter CloudStateReporter { get; }

		/// <summary>Whether the account's subscription has expired.</summary>
		bool? IsSubscriptionExpired { get; }

		event EventHandler<bool> InMaintenanceChanged;
	}

	public interface ICloudSyncManagementService
	{
		string GetRestorePasswordUrl(string email);

		/// <summary>The session token of the signed-in account; null when no one is signed in.</summary>
		string GetToken();

		/// <summary>Renews the session token; fails when no one is signed in.</summary>
		Task UpdateSessionToken(CancellationToken cancellationToken = default(CancellationToken));

		string GetPlanManagementUrl();

		string GetPlanSubscriptionUrl();

		string GetPlanNextOfKinUrl();

		string GetNextOfKinAboutUrl();

		string GetFTMConnectUrl();

		string GetFTMAlbumWALKUrl();

		string GetGuestInviteUrl();

		Task Logout();

		/// <summary>Deletes the signed-in account's trees from the cloud.</summary>
		Task DeleteAntenaTree();
	}

	/// <summary>Signs in in the caller's place (the sign-in view model calls it instead of SSOLoginAsync).</summary>
	public interface ILoginDelegate
	{
		Task Login(string email, SecureString password, CancellationToken cancellationToken);
	}

	public class LocalCloudSyncService : ICloudSyncService, ICloudSyncManagementService
	{
		private readonly LocalCloud _cloud;
		private LocalAccount _account;
		private string _sessionToken;
		private bool _paidPlanForTest;

		public LocalCloudSyncService(LocalCloud cloud = null)
		{
			_cloud = cloud ?? new LocalCloud();
		}

		/// <summary>The cloud pages' base address, LocationProvider's.</summary>
		public string PagesBaseUrl => MyFamily.Shared.LocationConfiguration.LocationProvider.Current.BaseUri.ToString();

		public LocalCloud Cloud => _cloud;

		public bool IsLoggedIn => _account != null;

		public string UserEmail => _account?.Email;

		public string Id => _account?.Email;

		public bool InMaintenance => false;

		public bool SuppressIsExpiredNotification => false;

		public event EventHandler<LoginStateChangedArgs> LoginStateChanged;

		public event EventHandler<bool> InMaintenanceChanged { add { } remove { } }

		/// <summary>Null while no one is signed in.</summary>
		public AlbumWalk.IAlbumWalkGalleryCloudService AlbumWalkGallery => _account == null ? null : new AlbumWalk.LocalAlbumWalkGalleryCloudService(_cloud, _account.Email);

		public IDocumentsCloudService Documents => _account == null ? null : new LocalDocumentsCloudService(_cloud, _account.Email);

		public ICloudStateReporter CloudStateReporter { get; } = new LocalCloudStateReporter();

		/// <summary>Expired, signed in or not, unless a test's own call set a paid plan.</summary>
		public bool? IsSubscriptionExpired => !_paidPlanForTest;

		public Task SSOLoginAsync(string email, SecureString password, CancellationToken cancellationToken)
		{
			return SSOLoginAsync(email, ToPlain(password), cancellationToken);
		}

		public async Task SSOLoginAsync(string email, string password, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = _cloud.Find(email);
			if (account == null || !LocalCloud.CheckPassword(account, password))
			{
				throw new HttpApiException(400, "Incorrect password", new Error(Error.CodeEnum.IncorrectPassword, "Incorrect password"));
			}
			_account = account;
			_sessionToken = Guid.NewGuid().ToString("N");
			LoginStateChanged?.Invoke(this, new LoginStateChangedArgs(true, account.Email));
		}

		public async Task SSORegisterAsync(string email, string firstName, string lastName, string password, DateTime birthDate,
			string country, string state, string phone, string language, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			if (_cloud.Find(email) != null)
			{
				throw new HttpApiException(400, "User already exists", new Error(Error.CodeEnum.UserAlreadyExists, "User already exists"));
			}
			var account = new LocalAccount
			{
				Email = email,
				FirstName = firstName,
				LastName = lastName,
				BirthDate = birthDate,
				Country = country,
				State = state,
				Language = language
			};
			if (!string.IsNullOrEmpty(phone))
			{
				account.Phones.Add(phone);
			}
			LocalCloud.SetPassword(account, password);
			_cloud.Save(account);
		}

		public async Task SSOLogoutAsync()
		{
			await Task.Yield();
			if (_account == null)
			{
				return;
			}
			_account = null;
			_sessionToken = null;
			LoginStateChanged?.Invoke(this, new LoginStateChangedArgs(false, null));
		}

		public string GetToken() => _sessionToken;

		public async Task UpdateSessionToken(CancellationToken cancellationToken = default(CancellationToken))
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			if (_account == null)
			{
				throw new HttpApiException(401, "Not signed in");
			}
			_sessionToken = Guid.NewGuid().ToString("N");
		}

		public IUserProfileService GetUserProfileService()
		{
			return _account == null ? null : new LocalUserProfileService(_cloud, _account.Email, () => _paidPlanForTest);
		}

		public async Task SendErrorLog(string jobId, long? sqlError = null, string message = null, string stackTrace = null)
		{
			await Task.Yield();
			if (_account == null)
			{
				throw new HttpApiException(401, "Not signed in");
			}
			_cloud.SaveErrorLog(jobId, "user: " + _account.Email + "\njob: " + jobId + "\nsql error: " + sqlError + "\nmessage: " + message + "\n" + stackTrace);
		}

		public ISSOUserProfile SSOGetUserProfileService()
		{
			return new LocalSSOUserProfile(_cloud, () => _account?.Email);
		}

		public ISSOUserProfile SSOGetNewUserProfileService()
		{
			return new LocalSSOUserProfile(_cloud, () => null);
		}

		/// <summary>
		/// For a test's own call only: the signed-in account answers as paid until this instance
		/// ends. Kept in memory; no start, setting or file sets it.
		/// </summary>
		public void SetPaidPlanForTest(bool paid)
		{
			_paidPlanForTest = paid;
		}

		public string GetRestorePasswordUrl(string email)
		{
			var url = PagesBaseUrl + "restore-password";
			return string.IsNullOrWhiteSpace(email) ? url : url + "?email=" + Uri.EscapeDataString(email);
		}

		public string GetPlanManagementUrl() => PagesBaseUrl + "plan-management";

		public string GetPlanSubscriptionUrl() => PagesBaseUrl + "plan-subscription";

		public string GetPlanNextOfKinUrl() => PagesBaseUrl + "plan-next-of-kin";

		public string GetNextOfKinAboutUrl() => PagesBaseUrl + "next-of-kin-about";

		public string GetFTMConnectUrl() => PagesBaseUrl + "connect";

		public string GetFTMAlbumWALKUrl() => PagesBaseUrl + "albumwalk";

		public string GetGuestInviteUrl() => PagesBaseUrl + "guest-invite";

		public Task Logout() => SSOLogoutAsync();

		public async Task DeleteAntenaTree()
		{
			await Task.Yield();
			if (_account == null)
			{
				throw new HttpApiException(401, "Not signed in");
			}
			_cloud.RemoveDocuments(_account.Email);
		}

		private static string ToPlain(SecureString value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			var ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
			try
			{
				return Marshal.PtrToStringUni(ptr);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}
	}
}
