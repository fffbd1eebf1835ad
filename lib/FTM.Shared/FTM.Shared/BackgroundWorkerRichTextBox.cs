using System.Windows.Forms;

namespace FTM.Shared
{
	/// <summary>
	/// A rich text box that is never shown: code on any thread (a background worker's among them)
	/// converts text between RTF and plain text and edits it through its selection.
	/// </summary>
	public class BackgroundWorkerRichTextBox : RichTextBox
	{
	}
}
