using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class RtfExportTests
	{
		/// <summary>Export writes the document to the RTF file chosen (No to "open it?"); by e-mail the file is attached to a new message.</summary>
		[Fact]
		public void ExportWritesTheRtfFileChosenAndEmailAttachesIt()
		{
			string target = Path.Combine(Path.GetTempPath(), "people-" + Guid.NewGuid().ToString("N") + ".rtf");
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Export to RTF",
					save => Save(save, target),
					open =>
					{
						open.DialogResult = DialogResult.No;
						return true;
					});
				string rtf = File.ReadAllText(target);
				Assert.StartsWith(@"{\rtf1", rtf);
				Assert.Contains(@"Smith, John (1820-1890)\par Smith, Margaret", rtf);

				// By e-mail: the file goes to the mail as an attachment (MAPI; here a message in the outbox).
				string mail = Path.ChangeExtension(target, ".mail.rtf");
				DateTime before = DateTime.Now.AddSeconds(-1);
				HostJobs.Run(host, "Send as RTF by e-mail", save => Save(save, mail));
				string outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ftm", "outbox");
				string message = new DirectoryInfo(outbox).GetFiles("*.eml").Where(f => f.LastWriteTime >= before).Select(f => File.ReadAllText(f.FullName)).Single();
				Assert.Contains("filename=\"" + Path.GetFileName(mail) + "\"", message);
			}
		}

		internal static bool Save(Form save, string path)
		{
			Control[] controls = Descendants(save);
			controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
			return true;
		}

		private static Control[] Descendants(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c))).ToArray();
		}
	}
}
