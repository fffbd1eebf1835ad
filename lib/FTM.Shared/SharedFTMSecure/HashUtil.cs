using System.Security.Cryptography;
using System.Text;

namespace SharedFTMSecure
{
	public static class HashUtil
	{
		/// <summary>The SHA-256 hash of the text's UTF-8 bytes, as lower-case hex.</summary>
		public static string GetSHA256Hash(string text)
		{
			using (SHA256 sha = SHA256.Create())
			{
				StringBuilder hex = new StringBuilder(64);
				foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
					hex.Append(b.ToString("x2"));
				return hex.ToString();
			}
		}
	}
}
