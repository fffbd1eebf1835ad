using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FTM.Shared
{
	public static class Utils
	{
		private const string HelpFileName = "Help.chm";

		/// <summary>
		/// The help file beside the program.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex MailPattern =
			new System.Text.RegularExpressions.Regex(@"^[^@\s;,<>]+@[^@\s;,<>]+\.[^@\s;,<>.]+$");

		/// <summary>An e-mail address of the form name@domain.tld, without blanks or separators.</summary>
		public static bool IsValidMail(string email) => !string.IsNullOrEmpty(email) && MailPattern.IsMatch(email);

		/// <summary>The time's ticks trimmed to whole seconds (the fraction of a second dropped).</summary>
		public static long GetTrimSecondsTicks(DateTime time) => time.Ticks - time.Ticks % TimeSpan.TicksPerSecond;

		public static string GetHelpFilePath()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
		}

		/// <summary>
		/// Opens the address with the platform's default browser. A blank address does nothing.
		/// </summary>
		public static void OpenUrlInBrowser(string url)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				return;
			}

			OpenWithDefaultHandler(url);
		}

		/// <summary>The program's folder of user settings (the browsers keep their data in it).</summary>
		public static string GetAppUserSettingsRootPath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM");
		}

		public static string FileNameWithoutExtension(string fileName)
		{
			return Path.GetFileNameWithoutExtension(fileName);
		}

		/// <summary>
		/// Hands the file or address to the platform's default handler. When there is none it
		/// writes what it was asked to open to the console and returns false; it never throws.
		/// </summary>
		internal static bool OpenWithDefaultHandler(string target)
		{
			try
			{
				using (Process.Start(new ProcessStartInfo(target) { UseShellExecute = true }))
				{
				}
				return true;
			}
			catch (Exception)
			{
				Console.WriteLine("Open: " + target);
				return false;
			}
		}

		/// <summary>
		/// Usage events of the program, written to the trace.
		/// </summary>
		public static class InstrumentationTracer
		{
			public static void TraceEvent(TraceEventType type, int id, string name, IDictionary<string, object> properties = null)
			{
				var text = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
				Trace.WriteLine(string.Format("{0} {1} {2}{3}", type, id, name, text));
			}

			public static void TraceEvent(TraceEventType type, EventId id, string name, IDictionary<string, object> properties = null)
			{
				TraceEvent(type, (int)id, name, properties);
			}
		}
	}
}
