// Stand-in for Sync.SMK.Utils: the cloud client's error helpers. Process writes the error to
// the trace and shows its message in the program's message box (with Get Assistance where the
// caller gives it).
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Authentication;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK.Utils
{
	public static class ExceptionToUserMessageAdapter
	{
		public static object DefaultLogService { get; } = new object();

		/// <summary>503 (service unavailable) or 502/504: the cloud is down or in maintenance.</summary>
		public static bool IsServerUnavailableFromException(this Exception exception)
		{
			var api = exception as HttpApiException;
			return api != null && (api.ErrorCode == 502 || api.ErrorCode == 503 || api.ErrorCode == 504);
		}

		public static bool IsServerUnavailableError(this HttpApiException exception)
		{
			return IsServerUnavailableFromException(exception);
		}

		/// <summary>The message box service errors are shown through; the host sets the program's.</summary>
		public static IFTMMessageBoxService MessageBoxService { get; set; }

		public static void Process(this Exception exception, Action<object, EventArgs> getAssistance = null)
		{
			Trace.WriteLine("TreeVault: " + exception);
			if (MessageBoxService == null)
			{
				return;
			}
			var ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
			var buttons = getAssistance == null ? new[] { ok } : new[] { MessageBoxButtonFactory.CreateClosingFirstButton(GlobalStrings.GetSyncAssistance, (box, index) => getAssistance(box, EventArgs.Empty)), ok };
			MessageBoxService.CreateStandardDialog(GlobalStrings.TreeVaultCloud, exception.Message, null, Image.Error, buttons, ok, IntPtr.Zero).ShowDialog();
		}

		public static void Process(Exception exception, object logService)
		{
			Process(exception);
		}

		/// <summary>Whether the exception, or one it wraps, is a cloud error with this code (and this message, where given).</summary>
		public static bool HasErrorCode(this Exception exception, Enum code, string message = null)
		{
			for (var e = exception; e != null; e = e.InnerException)
			{
				if (e is HttpApiException api && Equals(api.ErrorContent?.CodeValue, code) && (message == null || api.ErrorContent.Message == message))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Whether the cloud's database refused the call (its errors are named Sequelize...).</summary>
		public static bool HasSequelizeError(this Exception exception)
		{
			for (var e = exception; e != null; e = e.InnerException)
			{
				if (e is HttpApiException api && api.ErrorContent?.Message?.StartsWith("Sequelize", StringComparison.Ordinal) == true)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The id of the cloud job the failed call ran, where it has one.</summary>
		public static bool TryGetJobId(this Exception exception, out string jobId)
		{
			for (var e = exception; e != null; e = e.InnerException)
			{
				jobId = (e as HttpApiException)?.ErrorContent?.JobId;
				if (!string.IsNullOrEmpty(jobId))
				{
					return true;
				}
			}
			jobId = null;
			return false;
		}

		public static bool HasCertificateTrustFailure(this Exception exception)
		{
			for (var e = exception; e != null; e = e.InnerException)
			{
				if (e is AuthenticationException || (e is WebException w && w.Status == WebExceptionStatus.TrustFailure))
				{
					return true;
				}
			}
			return false;
		}
	}
}
