// Stand-in for Sync.SMK's user profile service: the profile and used size of the signed-in
// account, read from the local account store. Every subscription question answers
// unpaid/expired: IsExpired is true and IsMediaAllowed false (unless a test's own call set a paid
// plan on the service), IsTrialAccount and IsAboutToExpire false, and no guests may be invited.
// The plan's storage is 5 GB, with a warning from 4.5 GB on.
using System;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK
{
	public interface IUserProfileService
	{
		bool? IsGuestAccount { get; }

		bool? IsExpired { get; }

		bool IsTrialAccount { get; }

		bool IsAboutToExpire { get; }

		bool IsMediaAllowed { get; }

		int? LimitToInviteGuests { get; }

		Task<bool?> GetIsExpired(CancellationToken cancellationToken = default(CancellationToken));

		Task UpdateIsExpired(CancellationToken cancellationToken = default(CancellationToken));

		Task<UserSize> GetUserSizeAsync(TimeSpan? timeout = null);

		/// <summary>The storage used, the size past which to warn and the size that can't be passed, in KB.</summary>
		Task<(long UsedSize, long SoftLimit, long HardLimit)> GetUserSizeInKbAsync(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken));

		Task<UserProfile> GetProfileAsync(CancellationToken cancellationToken);

		ISubscriptionService SubscriptionService { get; }
	}

	public interface ISubscriptionService
	{
		Task UpdateSubscriptionPrices(CancellationToken cancellationToken);
	}

	/// <summary>No prices are fetched: there is nothing to buy here.</summary>
	public class LocalSubscriptionService : ISubscriptionService
	{
		public Task UpdateSubscriptionPrices(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.CompletedTask;
		}
	}

	public class LocalUserProfileService : IUserProfileService
	{
		private readonly LocalCloud _cloud;
		private readonly string _email;
		private readonly Func<bool> _paid;

		public LocalUserProfileService(LocalCloud cloud, string email, Func<bool> paid)
		{
			_cloud = cloud;
			_email = email;
			_paid = paid;
		}

		public ISubscriptionService SubscriptionService { get; } = new LocalSubscriptionService();

		private LocalAccount Account => _cloud.Find(_email);

		public bool? IsGuestAccount => Account?.IsGuestAccount;

		public bool? IsExpired => !_paid();

		public bool IsTrialAccount => false;

		public bool IsAboutToExpire => false;

		public bool IsMediaAllowed => _paid();

		public int? LimitToInviteGuests => 0;

		public Task<bool?> GetIsExpired(CancellationToken cancellationToken = default(CancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.FromResult<bool?>(IsExpired);
		}

		public Task UpdateIsExpired(CancellationToken cancellationToken = default(CancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.CompletedTask;
		}

		public Task<UserSize> GetUserSizeAsync(TimeSpan? timeout = null)
		{
			var account = Account;
			return Task.FromResult(account == null ? null : new UserSize
			{
				DocumentsDBSize = account.DocumentsDBSize / 1024,
				DocumentsMediaSize = account.DocumentsMediaSize / 1024,
				PlanSize = HardLimitInKb
			});
		}

		/// <summary>The storage of the plan every account has here: 5 GB, in KB.</summary>
		public const long HardLimitInKb = 5L * 1024 * 1024;

		public const long SoftLimitInKb = HardLimitInKb * 9 / 10;

		public Task<(long UsedSize, long SoftLimit, long HardLimit)> GetUserSizeInKbAsync(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested();
			var account = Account;
			long used = account == null ? 0 : (account.DocumentsDBSize + account.DocumentsMediaSize) / 1024;
			return Task.FromResult((used, SoftLimitInKb, HardLimitInKb));
		}

		public Task<UserProfile> GetProfileAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var account = Account;
			return Task.FromResult(account == null ? null : new UserProfile
			{
				Email = account.Email,
				FirstName = account.FirstName,
				LastName = account.LastName
			});
		}
	}
}
