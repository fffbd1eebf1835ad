// Stand-in for DevExpress mail by MAPI: the message, with its files attached, is written as an
// .eml file to the folder ~/.ftm/outbox (no network); on Windows it is then handed to the
// platform's mail handler. Only the members FTM.UI.Common calls (RestoreFtmDatabaseController.cs;
// the ForEach of its Native namespace, RelationshipEditNatureViewModel.cs).
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.XtraPrinting
{
	/// <summary>One addressee of a message.</summary>
	public class Recipient
	{
		public Recipient(string address, string name)
		{
			Address = address;
			Name = name;
		}

		public string Address { get; }

		public string Name { get; }
	}

	public class RecipientCollection : Collection<Recipient>
	{
	}
}

namespace DevExpress.XtraPrinting.Native
{
	/// <summary>Sends a message as it is built: the message is written to the outbox folder.</summary>
	public class MAPI
	{
		public MAPI(IntPtr handle, string[] files, string subject, string body, RecipientCollection recipients)
		{
			string outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ftm", "outbox");
			Directory.CreateDirectory(outbox);
			string messagePath = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
			File.WriteAllText(messagePath, Compose(files ?? new string[0], subject ?? string.Empty, body ?? string.Empty, recipients), Encoding.ASCII);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				Process.Start(new ProcessStartInfo(messagePath) { UseShellExecute = true });
		}

		private static string Compose(string[] files, string subject, string body, RecipientCollection recipients)
		{
			const string boundary = "=_part_boundary";
			var to = (recipients ?? new RecipientCollection())
				.Where(r => !string.IsNullOrEmpty(r.Address))
				.Select(r => string.IsNullOrEmpty(r.Name) ? r.Address : $"{EncodeWord(r.Name)} <{r.Address}>");
			var eml = new StringBuilder();
			if (to.Any())
				eml.Append("To: ").Append(string.Join(", ", to)).Append("\r\n");
			eml.Append("Subject: ").Append(EncodeWord(subject)).Append("\r\n");
			eml.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
			eml.Append("X-Unsent: 1\r\n");
			eml.Append("MIME-Version: 1.0\r\n");
			eml.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");
			eml.Append("--").Append(boundary).Append("\r\n");
			eml.Append("Content-Type: text/plain; charset=utf-8\r\nContent-Transfer-Encoding: base64\r\n\r\n");
			eml.Append(Base64Lines(Encoding.UTF8.GetBytes(body)));
			foreach (var file in files)
			{
				string name = Path.GetFileName(file);
				eml.Append("--").Append(boundary).Append("\r\n");
				eml.Append("Content-Type: application/octet-stream; name=\"").Append(EncodeWord(name)).Append("\"\r\n");
				eml.Append("Content-Transfer-Encoding: base64\r\n");
				eml.Append("Content-Disposition: attachment; filename=\"").Append(EncodeWord(name)).Append("\"\r\n\r\n");
				eml.Append(Base64Lines(File.ReadAllBytes(file)));
			}
			eml.Append("--").Append(boundary).Append("--\r\n");
			return eml.ToString();
		}

		/// <summary>A header text as it is, or as an RFC 2047 encoded word where it holds more than ASCII.</summary>
		private static string EncodeWord(string text)
		{
			return text.All(c => c >= 0x20 && c < 0x7f)
				? text
				: "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
		}

		private static string Base64Lines(byte[] data)
		{
			string base64 = Convert.ToBase64String(data);
			var sb = new StringBuilder();
			for (int i = 0; i < base64.Length; i += 76)
				sb.Append(base64, i, Math.Min(76, base64.Length - i)).Append("\r\n");
			return sb.ToString();
		}
	}
}

namespace DevExpress.XtraPrinting.Native
{
	public static class EnumerableExtensions
	{
		/// <summary>Runs the action on each item in order.</summary>
		public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> items, System.Action<T> action)
		{
			foreach (T item in items)
				action(item);
		}
	}
}
