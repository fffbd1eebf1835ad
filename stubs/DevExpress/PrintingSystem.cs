// Stand-in for DevExpress printing: a printing system holding a document of text pages, its
// export options, and export of the document to an RTF file. Only the members FTM.UI.Common calls
// (RTFExporter in RestoreFtmDatabaseController.cs), plus Pages, through which the document is given.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.XtraPrinting
{
	/// <summary>A printing system: a document of pages and the options of its export.</summary>
	public class PrintingSystemBase
	{
		/// <summary>The pages of the document, each a plain text; lines are separated by new lines.</summary>
		public IList<string> Pages { get; } = new List<string>();

		public ExportOptions ExportOptions { get; } = new ExportOptions();

		/// <summary>Writes the document to the file as rich text, one RTF page a page.</summary>
		public void ExportToRtf(string filePath)
		{
			var rtf = new StringBuilder();
			rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\f0\fs24 ");
			for (int i = 0; i < Pages.Count; i++)
			{
				if (i > 0)
					rtf.Append(@"\page ");
				rtf.Append(Escape(Pages[i]));
			}
			rtf.Append('}');
			File.WriteAllText(filePath, rtf.ToString(), Encoding.ASCII);
		}

		/// <summary>RTF escapes: backslash and braces, new lines as \par, characters past ASCII as \uN?.</summary>
		private static string Escape(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text.Replace("\r\n", "\n"))
			{
				switch (c)
				{
					case '\\': sb.Append(@"\\"); break;
					case '{': sb.Append(@"\{"); break;
					case '}': sb.Append(@"\}"); break;
					case '\n': sb.Append(@"\par "); break;
					case '\t': sb.Append(@"\tab "); break;
					default:
						if (c < 0x80)
							sb.Append(c);
						else
							sb.Append(@"\u").Append((short)c).Append('?');
						break;
				}
			}
			return sb.ToString();
		}
	}

	public class ExportOptions
	{
		public PrintPreviewOptions PrintPreview { get; } = new PrintPreviewOptions();

		public EmailOptions Email { get; } = new EmailOptions();
	}

	public class PrintPreviewOptions
	{
		/// <summary>The file name offered when the document is saved.</summary>
		public string DefaultFileName { get; set; } = "Document";
	}

	public class EmailOptions
	{
		public string Subject { get; set; } = string.Empty;

		public string Body { get; set; } = string.Empty;
	}
}
