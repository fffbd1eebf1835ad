using System.Windows.Forms;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// Runs the person picker in "ModalWindows". Person is the person to start on before Run and the
	/// person picked after it: null unless the picker ends with OK.
	/// </summary>
	public class FindPersonDialogController : WorkItemController
	{
		private FindPersonDialog _findPersonDialog;

		public IPerson Person { get; set; }

		/// <summary>Text put in the find box; its first match is selected instead of Person.</summary>
		public string FindText { get; set; }

		/// <summary>The window title; the picker's own title when empty.</summary>
		public string Title { get; set; }

		public override void Run()
		{
			if (_findPersonDialog == null)
				_findPersonDialog = WorkItem.Items.AddNew<FindPersonDialog>();
			_findPersonDialog.PersonSelected = Person;
			_findPersonDialog.FindText = FindText;
			_findPersonDialog.TitleText = Title;
			WorkItem.Workspaces["ModalWindows"].Show(_findPersonDialog);
			Person = (_findPersonDialog.Parent as Form)?.DialogResult == DialogResult.OK ? _findPersonDialog.PersonSelected : null;
			WorkItem.Terminate();
		}
	}
}
