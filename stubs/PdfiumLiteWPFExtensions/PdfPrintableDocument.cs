// Stand-in for PdfiumLiteWPFExtensions: a PDF file to print. The PDF is not rendered here: it is
// handed to the platform's printing (the shell's "print" verb on Windows, CUPS' lp elsewhere).
// Only the members FTM.UI.Common calls (TreeVaultAccountManagerViewModel.cs and .2.cs).
using System;
using System.Diagnostics;
using System.IO;

namespace PdfiumLiteWPFExtensions.Controls
{
	public class PdfPrintableDocument
	{
		private readonly string _filePath;

		/// <summary>A missing file throws FileNotFoundException.</summary>
		public PdfPrintableDocument(string filePath)
		{
			if (!File.Exists(filePath))
				throw new FileNotFoundException(null, filePath);
			_filePath = filePath;
		}

		/// <summary>Sends the file to the default printer as a job of the given name.</summary>
		public void Print(string documentName)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				Process.Start(new ProcessStartInfo(_filePath) { Verb = "print", UseShellExecute = true, CreateNoWindow = true });
			}
			else
			{
				var lp = new ProcessStartInfo("lp") { UseShellExecute = false };
				lp.Arguments = $"-t \"{documentName}\" \"{_filePath}\"";
				Process.Start(lp);
			}
		}
	}
}
