// Stand-in for the web service client's certificate check: a server certificate is accepted when
// the platform found no error in it (name, chain, expiry); otherwise the errors are named.
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WebServiceProxies.API3
{
	public static class CertificateHelper
	{
		public static bool ValidateSSLCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, out string error)
		{
			error = sslPolicyErrors == SslPolicyErrors.None ? null : sslPolicyErrors.ToString();
			return sslPolicyErrors == SslPolicyErrors.None;
		}
	}
}
