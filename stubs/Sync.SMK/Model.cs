// Stand-in for Sync.SMK's models and errors: the profile, the used size, the SSO error codes and
// the HTTP error the client throws. Only the members FTM.UI.Common calls.
using System;
using System.Collections.Generic;

namespace Sync.SMK
{
	/// <summary>Raised when the user signs in (Login is the e-mail) or out (Login is null).</summary>
	public class LoginStateChangedArgs : EventArgs
	{
		public LoginStateChangedArgs(bool isLoggedIn, string login)
		{
			IsLoggedIn = isLoggedIn;
			Login = login;
		}

		public bool IsLoggedIn { get; }

		public string Login { get; }
	}
}

namespace Sync.SMK.FTMCloud.Model
{
	public class UserProfile
	{
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}

	/// <summary>Sizes in KB.</summary>
	public class UserSize
	{
		public double? DocumentsDBSize { get; set; }
		public double? DocumentsMediaSize { get; set; }
	}
}

namespace Sync.SMK.SSO.Model
{
	using Sync.SMK.Services.GeneralClient;

	public class SsoUserProfile
	{
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		/// <summary>yyyy-MM-dd</summary>
		public string Birthday { get; set; }
		public List<SsoContact> Contacts { get; set; } = new List<SsoContact>();
		public SsoMfa Mfa { get; set; }
	}

	public class SsoContact
	{
		public string Contact { get; set; }
		public bool? IsVerified { get; set; }
	}

	public class SsoMfa
	{
		public bool Enabled { get; set; }
	}

	public class Error : ApiErrorContent
	{
		public enum CodeEnum
		{
			Unknown,
			IncorrectPassword,
			LockedByNOK,
			UserNotFound,
			UserAlreadyExists,
			InvalidPassword,
			PasswordsDoNotMatch,
			IncorrectVerificationCode
		}

		public Error(CodeEnum code, string message)
		{
			Code = code;
			Message = message;
		}

		public CodeEnum Code { get; }
	}
}

namespace Sync.SMK.Services.GeneralClient
{
	/// <summary>The error body of a failed call: its message and a page that explains it.</summary>
	public class ApiErrorContent
	{
		public string Message { get; set; }

		public string ExplanationURL { get; set; }
	}

	public class HttpApiException : Exception
	{
		public HttpApiException(int errorCode, string message, ApiErrorContent errorContent = null)
			: base(message)
		{
			ErrorCode = errorCode;
			ErrorContent = errorContent;
		}

		/// <summary>The HTTP status code.</summary>
		public int ErrorCode { get; }

		public ApiErrorContent ErrorContent { get; }
	}
}
