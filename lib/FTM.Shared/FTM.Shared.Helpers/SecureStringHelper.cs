/*
 * Converts between plain strings and SecureString; converting back copies through an unmanaged
 * buffer, which is zeroed before it is freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FTM.Shared.Helpers
{
	public static class SecureStringHelper
	{
		public static SecureString StringToSecureString(string value)
		{
			var result = new SecureString();
			// A null value gives an empty secure string instead of throwing.
			foreach (var c in value ?? string.Empty)
			{
				result.AppendChar(c);
			}
			result.MakeReadOnly();
			return result;
		}

		/// <summary>
		/// The plain text of the secure string ("" for null).
		/// </summary>
		public static string DangerousSecureStringToString(SecureString value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			var ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
			try
			{
				return Marshal.PtrToStringUni(ptr);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}
	}
}
