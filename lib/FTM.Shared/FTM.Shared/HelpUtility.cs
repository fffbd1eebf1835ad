using System;
using System.IO;
using System.Windows.Forms;

namespace FTM.Shared
{
	public static class HelpUtility
	{
		/// <summary>
		/// Opens the help file at the topic. On Windows this is the system help viewer; elsewhere the
		/// file goes to the default handler. When nothing can show it, the file and topic are written
		/// to the console. It never throws.
		/// </summary>
		public static void ShowHelp(string helpFile, HelpNavigator navigator, object parameter)
		{
			string target = HelpTarget(helpFile, navigator, parameter);
			try
			{
				if (!string.IsNullOrEmpty(helpFile) && File.Exists(helpFile))
				{
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						Help.ShowHelp(null, helpFile, navigator, parameter);
						return;
					}

					if (Utils.OpenWithDefaultHandler(helpFile))
					{
						return;
					}
				}
			}
			catch (Exception)
			{
			}

			Console.WriteLine("Help: " + target);
		}

		/// <summary>
		/// Opens the topic of the program's help file.
		/// </summary>
		public static void ShowHelpTopic(string topic)
		{
			ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, topic);
		}

		/// <summary>
		/// "file::/topic" for a topic, as help viewers address it; the file and the navigator
		/// otherwise. For example "Help.chm", Topic, @"z_CS_Help\dates.htm" gives
		/// "Help.chm::/z_CS_Help/dates.htm".
		/// </summary>
		private static string HelpTarget(string helpFile, HelpNavigator navigator, object parameter)
		{
			string text = parameter?.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return helpFile + " (" + navigator + ")";
			}

			if (navigator == HelpNavigator.Topic)
			{
				return helpFile + "::/" + text.Replace('\\', '/').TrimStart('/');
			}

			return helpFile + " (" + navigator + ": " + text + ")";
		}
	}
}
