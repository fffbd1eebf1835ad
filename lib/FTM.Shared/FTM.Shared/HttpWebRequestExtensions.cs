using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared
{
	public static class HttpWebRequestExtensions
	{
		/// <summary>Names the program and its version to the server.</summary>
		public static void AddUserAgentHeader(this HttpWebRequest request)
		{
			AssemblyName program = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
			request.UserAgent = program.Name + "/" + program.Version;
		}

		/// <summary>The request's body stream; cancelling aborts the request.</summary>
		public static async Task<Stream> GetRequestStreamAsync(this HttpWebRequest request, CancellationToken token)
		{
			using (token.Register(request.Abort))
				return await request.GetRequestStreamAsync().ConfigureAwait(false);
		}

		/// <summary>The server's answer; cancelling aborts the request.</summary>
		public static async Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request, CancellationToken token)
		{
			using (token.Register(request.Abort))
				return (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
		}
	}
}
