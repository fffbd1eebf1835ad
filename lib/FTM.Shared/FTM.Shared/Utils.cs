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

		/// <summary>Handles the window messages and posts of this thread (those other threads invoke here among them) while the condition holds.</summary>
		public static void PushDispatcherFramesWhile(Func<bool> condition)
		{
			while (condition())
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>The person's name and life span, as a tooltip or a menu item shows it.</summary>
		public static string BuildBioString(MyFamily.Shared.Interfaces.IPerson person)
		{
			if (person == null)
				return string.Empty;
			string life = person.ToString("ls");
			return person.Name.ToString("L") + (life.Length == 0 ? "" : " (" + life + ")");
		}

		/// <summary>
		/// Whether a person may be attached to the focus person in the role (parent, spouse, child): never the
		/// person itself; with checkKinship, never a descendant as a parent or an ancestor as a child.
		/// </summary>
		public static bool CanAttachPerson(string role, MyFamily.Shared.Interfaces.IKinshipManager kinship, MyFamily.Shared.Interfaces.IPerson focus, MyFamily.Shared.Interfaces.IPerson attach, bool checkKinship)
		{
			if (attach == null || (focus != null && attach.ID == focus.ID))
				return false;
			if (!checkKinship || kinship == null || focus == null)
				return true;
			if ("FMP".IndexOf(role[0]) >= 0)
				return !kinship.IsAncestor(kinship.CalculateKinship(attach.ID, focus.ID));
			if ("SDC".IndexOf(role[0]) >= 0)
				return !kinship.IsAncestor(kinship.CalculateKinship(focus.ID, attach.ID));
			return true;
		}

		/// <summary>Shows the place on a map page in the browser.</summary>
		public static void OpenBingMapsInBrowser(string place)
			=> OpenUrlInBrowser("https://www.bing.com/maps?q=" + Uri.EscapeDataString(place ?? string.Empty));

		/// <summary>Whether the program's language is English, or the other language given.</summary>
		public static bool CurrentLangIsEnglish(string orLanguage)
		{
			string language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return language == "en" || language == orLanguage;
		}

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

		/// <summary>The bytes free on the drive of the path; throws when that can't be told.</summary>
		public static ulong AvailableDiskSpace(string path)
			=> (ulong)(FTM.Shared.IO.PathExtensions.AvailableDiskSpace(path) ?? throw new IOException("The free space of " + path + " can't be told."));

		/// <summary>The program's folder of user settings (the browsers keep their data in it).</summary>
		public static string GetAppUserSettingsRootPath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM");
		}

		/// <summary>Whether the Chromium browser runtime (its WPF control) is installed beside the program.</summary>
		public static bool IsCEFInstalled()
		{
			return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CefSharp.Wpf.dll"));
		}

		/// <summary>Whether the Chromium browser runtime (its WinForms control) is installed beside the program.</summary>
		public static bool IsCefWinFormInstalled()
		{
			return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CefSharp.WinForms.dll"));
		}

		/// <summary>
		/// Whether a file can be written in the folder: writes one and deletes it. A path of a
		/// form the system does not take throws NotSupportedException.
		/// </summary>
		public static bool TestFileCreation(string folder)
		{
			string path = Path.Combine(folder, Path.GetRandomFileName());
			try
			{
				File.WriteAllText(path, string.Empty);
				File.Delete(path);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>The cloud services the program can be set to use.</summary>
		public enum FtmCloudServiceId
		{
			Unknown,
			Production,
			PreprodFamTree,
			LTFamTree,
			QAFamTree,
			Pentest
		}

		/// <summary>
		/// The cloud service this program uses: the production one (the test services are chosen
		/// only by builds made for them).
		/// </summary>
		public static FtmCloudServiceId GetFtmCloudServiceId()
		{
			return FtmCloudServiceId.Production;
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
