// Stand-in for Sync.SMK's SSO profile service: password change and reset for the local
// accounts, the profile with its phone numbers. A reset is counted on the account and a phone
// code is kept on it: no mail or text is sent.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.SSO.Model;

namespace Sync.SMK.SSO.Services
{
	public interface ISSOUserProfile
	{
		Task ForgotPassword(string email, CancellationToken cancellationToken);

		Task ChangePasswordAsync(string currentPassword, string newPassword, string confirmPassword, CancellationToken cancellationToken);

		Task<SsoUserProfile> GetUserProfileAsync(CancellationToken cancellationToken);

		/// <summary>Adds the phone number (unverified) and sends it a code by text or call ("sms" or "call").</summary>
		Task AddPhoneNumberAsync(string phoneNumber, string method, CancellationToken cancellationToken);

		Task VerifyPhoneNumberAsync(string phoneNumber, string code, CancellationToken cancellationToken);

		Task RemovePhoneNumberAsync(string phoneNumber, CancellationToken cancellationToken);
	}

	public class LocalSSOUserProfile : ISSOUserProfile
	{
		private readonly LocalCloud _cloud;
		private readonly Func<string> _email;

		public LocalSSOUserProfile(LocalCloud cloud, Func<string> email)
		{
			_cloud = cloud;
			_email = email;
		}

		public async Task ForgotPassword(string email, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = _cloud.Find(email);
			if (account == null)
			{
				throw new HttpApiException(400, "User not found", new Error(Error.CodeEnum.UserNotFound, "User not found"));
			}
			account.PasswordResets++;
			_cloud.Save(account);
		}

		public async Task ChangePasswordAsync(string currentPassword, string newPassword, string confirmPassword, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = SignedIn();
			if (!LocalCloud.CheckPassword(account, currentPassword))
			{
				throw new HttpApiException(400, "Incorrect password", new Error(Error.CodeEnum.IncorrectPassword, "Incorrect password"));
			}
			if (newPassword != confirmPassword)
			{
				throw new HttpApiException(400, "Passwords do not match", new Error(Error.CodeEnum.PasswordsDoNotMatch, "Passwords do not match"));
			}
			LocalCloud.SetPassword(account, newPassword);
			_cloud.Save(account);
		}

		public async Task<SsoUserProfile> GetUserProfileAsync(CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = SignedIn();
			var profile = new SsoUserProfile
			{
				Email = account.Email,
				FirstName = account.FirstName,
				LastName = account.LastName,
				Birthday = account.BirthDate == default(DateTime) ? null : account.BirthDate.ToString("yyyy-MM-dd"),
				Mfa = new SsoMfa { Enabled = account.IsTwoFactorAuthentication }
			};
			foreach (var phone in account.Phones)
			{
				profile.Contacts.Add(new SsoContact { Contact = phone, IsVerified = account.VerifiedPhones.Contains(phone) });
			}
			return profile;
		}

		public async Task AddPhoneNumberAsync(string phoneNumber, string method, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = SignedIn();
			var number = Digits(phoneNumber);
			if (!account.Phones.Contains(number))
			{
				account.Phones.Add(number);
			}
			// The code that would be sent: kept on the account, as the stand-in sends nothing.
			account.PendingCodes[number] = new Random().Next(0, 1000000).ToString("000000");
			_cloud.Save(account);
		}

		public async Task VerifyPhoneNumberAsync(string phoneNumber, string code, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = SignedIn();
			var number = Digits(phoneNumber);
			string expected;
			if (!account.PendingCodes.TryGetValue(number, out expected) || expected != code)
			{
				throw new HttpApiException(400, "Incorrect verification code", new Error(Error.CodeEnum.IncorrectVerificationCode, "Incorrect verification code"));
			}
			account.PendingCodes.Remove(number);
			if (!account.VerifiedPhones.Contains(number))
			{
				account.VerifiedPhones.Add(number);
			}
			_cloud.Save(account);
		}

		public async Task RemovePhoneNumberAsync(string phoneNumber, CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var account = SignedIn();
			var number = Digits(phoneNumber);
			account.Phones.Remove(number);
			account.VerifiedPhones.Remove(number);
			_cloud.Save(account);
		}

		private static string Digits(string phoneNumber)
		{
			return new string((phoneNumber ?? string.Empty).Where(char.IsDigit).ToArray());
		}

		private LocalAccount SignedIn()
		{
			var account = _cloud.Find(_email());
			if (account == null)
			{
				throw new HttpApiException(401, "Not signed in");
			}
			return account;
		}
	}
}
