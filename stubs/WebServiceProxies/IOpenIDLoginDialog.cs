// Stand-in for WebServiceProxies.API3.Authorization.IOpenIDLoginDialog: the window the web
// service client shows while the user signs in with an OAuth provider. The client calls
// SetContext, then GetResult, which returns the authorization code or null.
using System;

namespace WebServiceProxies.API3.Authorization
{
	public interface IOpenIDLoginDialog
	{
		IntPtr Handle { get; set; }

		void ClearCacheOnStart();

		string GetResult(bool isVisible = true);

		void SetContext(string context, string redirectBaseURL, Func<int, Uri> getResponseURI, bool isFamilySearch);

		void SetContext(string context, string redirectBaseURL, string responseURI, bool isFamilySearch, bool refreshOnFirstStart);
	}
}
