// Stand-in for Sync.SMK's models and errors: the profile, the used size, the error codes of each
// call family (SSO, cloud storage, gallery, weather) and the HTTP error the client throws. Only the members FTM.UI.Common calls.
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
		/// <summary>The storage the account's plan gives.</summary>
		public double? PlanSize { get; set; }

		/// <summary>The plan's storage not yet used; null when the plan's size is unknown.</summary>
		public double? GetFreeSize()
		{
			return PlanSize - (DocumentsDBSize ?? 0) - (DocumentsMediaSize ?? 0);
		}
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
			IncorrectVerificationCode,
			ExpiredSubscription
		}

		public Error(CodeEnum code, string message)
		{
			Code = code;
			Message = message;
		}

		public CodeEnum Code { get; }

		public override Enum CodeValue => Code;
	}
}

namespace Sync.SMK.FTMCloud.Model
{
	using Sync.SMK.Services.GeneralClient;

	/// <summary>The error of a cloud storage call.</summary>
	public class Error : ApiErrorContent
	{
		public enum CodeEnum
		{
			Unknown,
			JobInProgress,
			PlanSizeLimitExceeded,
			ExpiredSubscription
		}

		public Error(CodeEnum code, string message)
		{
			Code = code;
			Message = message;
		}

		public CodeEnum Code { get; }

		public override Enum CodeValue => Code;
	}
}

namespace Sync.SMK.AlbumWalkGallery.Model
{
	using Sync.SMK.Services.GeneralClient;

	/// <summary>The error of an AlbumWALK gallery call.</summary>
	public class Error : ApiErrorContent
	{
		public enum CodeEnum
		{
			Unknown,
			TempAccessLimitExceeded
		}

		public Error(CodeEnum code, string message)
		{
			Code = code;
			Message = message;
		}

		public CodeEnum Code { get; }

		public override Enum CodeValue => Code;
	}
}

namespace Sync.SMK.FTMWeather.Model
{
	using Sync.SMK.Services.GeneralClient;

	/// <summary>The error of a historical weather call.</summary>
	public class Error : ApiErrorContent
	{
		public enum CodeEnum
		{
			Unknown,
			ExpiredSubscription
		}

		public Error(CodeEnum code, string message)
		{
			Code = code;
			Message = message;
		}

		public CodeEnum Code { get; }

		public override Enum CodeValue => Code;
	}
}

namespace Sync.SMK.Services.GeneralClient
{
	/// <summary>The error body of a failed call: its message and a page that explains it.</summary>
	public class ApiErrorContent
	{
		public string Message { get; set; }

		public string ExplanationURL { get; set; }

		/// <summary>The id of the cloud job that failed, where the call ran one (an upload ...).</summary>
		public string JobId { get; set; }

		/// <summary>The error code of the call's family (SSO, cloud storage ...); null when the body has none.</summary>
		public virtual Enum CodeValue => null;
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
