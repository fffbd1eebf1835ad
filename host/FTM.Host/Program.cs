using System;
using System.Windows.Forms;

namespace FTM.Host
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			using (MainForm form = new MainForm())
			{
				Application.ThreadException += (s, e) => form.ReportFailure(e.Exception);
				form.OpenTree(args.Length > 0 ? args[0] : null);
				Application.Run(form);
			}
		}
	}
}
