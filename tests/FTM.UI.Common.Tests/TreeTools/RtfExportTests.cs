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
		/// <summary>Export writes the document to the RTF file chosen; No to "open it?" leaves it there.</summary>
		[Fact]
		public void ExportWritesTheRtfFileChosen()
		{
			string target = Path.Combine(Path.GetTempPath(), "people-" + Guid.NewGuid().ToString("N") + ".rtf");
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Export to RTF",
					save =>
					{
						Control[] controls = Descendants(save);
						controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = target;
						controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
						return true;
					},
					open =>
					{
						open.DialogResult = DialogResult.No;
						return true;
					});
			}
			string rtf = File.ReadAllText(target);
			Assert.StartsWith(@"{\rtf1", rtf);
			Assert.Contains(@"Smith, John (1820-1890)\par Smith, Margaret", rtf);
		}

		internal static Control[] Descendants(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c))).ToArray();
		}
	}
}
