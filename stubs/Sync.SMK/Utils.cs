// Stand-in for Sync.SMK.Utils: the cloud client's error helpers. Process writes the error to
// the trace; it shows no window.
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Authentication;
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

		public static void Process(this Exception exception, Action<object, EventArgs> getAssistance = null)
		{
			Trace.WriteLine("TreeVault: " + exception);
		}

		public static void Process(Exception exception, object logService)
		{
			Trace.WriteLine("TreeVault: " + exception);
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
