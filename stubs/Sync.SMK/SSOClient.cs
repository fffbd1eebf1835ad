// Stand-in for Sync.SMK's SSO client settings: the cloud service the client talks to, the one
// the program is set to use (FTM.Shared.Utils.GetFtmCloudServiceId). No network.
namespace Sync.SMK.SSO.Client
{
	public class HttpConfiguration
	{
		public static HttpConfiguration Default { get; } = new HttpConfiguration();

		public FTM.Shared.Utils.FtmCloudServiceId UsedServerId => FTM.Shared.Utils.GetFtmCloudServiceId();
	}
}
