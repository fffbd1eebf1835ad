// Stand-in for Sync.SMK's document sharing API: the invitation mail template, a plain RTF
// template (base64, as the cloud sends it) with the tags the preview replaces: document_name,
// owner_name and guest_email. No network.
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.FTMCloud.Client;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.FTMCloud.Client
{
	/// <summary>The address and credentials of the cloud's API; the local cloud needs none.</summary>
	public class HttpConfiguration
	{
	}
}

namespace Sync.SMK.FTMCloud.Model
{
	public class SharingMailTemplateResponse
	{
		/// <summary>The template as base64 RTF.</summary>
		public string Template { get; set; }
	}
}

namespace Sync.SMK.FTMCloud.Api
{
	public class DocumentSharingApi
	{
		public const string TemplateRtf =
			@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 " +
			@"Dear guest_email,\par\par " +
			@"owner_name has invited you to view the family tree document_name.\par\par " +
			@"Open the invitation to see the tree.\par}";

		public DocumentSharingApi(HttpConfiguration configuration)
		{
		}

		public async Task<SharingMailTemplateResponse> GetSharingMailTemplateAsync(CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			return new SharingMailTemplateResponse { Template = Convert.ToBase64String(Encoding.ASCII.GetBytes(TemplateRtf)) };
		}
	}
}
