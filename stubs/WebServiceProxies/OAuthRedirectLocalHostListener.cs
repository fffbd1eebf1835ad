// Stand-in for WebServiceProxies.OAuth2.OAuthRedirectLocalHostListener: listens on the first
// free port of the given list on the loopback address, opens the provider's sign-in page
// (getUrl(port)) in the browser, and returns the "code" the provider's redirect to
// http://localhost:port/?code=... carries. OpenUrl is how a page is opened (the platform's
// browser by default).
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebServiceProxies.OAuth2
{
	public class OAuthRedirectLocalHostListener : IDisposable
	{
		private readonly HttpListener _listener;
		private Uri _requestUrl;

		public OAuthRedirectLocalHostListener(int[] ports)
		{
			foreach (var port in ports)
			{
				var listener = new HttpListener();
				listener.Prefixes.Add("http://localhost:" + port + "/");
				try
				{
					listener.Start();
					_listener = listener;
					Port = port;
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
				}
			}
			if (_listener == null)
			{
				throw new InvalidOperationException("No free port for the sign-in redirect");
			}
		}

		/// <summary>Opens a page in the browser.</summary>
		public static Action<Uri> OpenUrl { get; set; } = OpenInBrowser;

		public int Port { get; }

		public async Task<string> ReceiveCodeAsync(Func<int, Uri> getUrl, CancellationToken cancellationToken)
		{
			_requestUrl = getUrl(Port);
			OpenUrl(_requestUrl);
			using (cancellationToken.Register(() => _listener.Stop()))
			{
				while (true)
				{
					HttpListenerContext context;
					try
					{
						context = await _listener.GetContextAsync().ConfigureAwait(false);
					}
					catch (Exception) when (cancellationToken.IsCancellationRequested)
					{
						throw new OperationCanceledException(cancellationToken);
					}
					var code = context.Request.QueryString["code"];
					var page = Encoding.UTF8.GetBytes(code == null
						? "<html><body>Sign-in did not complete.</body></html>"
						: "<html><body>Signed in. You can close this window.</body></html>");
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write(page, 0, page.Length);
					context.Response.Close();
					if (code != null)
					{
						return code;
					}
				}
			}
		}

		public void ReOpenRequestUrl()
		{
			if (_requestUrl != null)
			{
				OpenUrl(_requestUrl);
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private static void OpenInBrowser(Uri url)
		{
			try
			{
				Process.Start(new ProcessStartInfo(url.AbsoluteUri) { UseShellExecute = true });
			}
			catch (Exception e)
			{
				Trace.WriteLine("Cannot open " + url + ": " + e.Message);
			}
		}
	}
}
