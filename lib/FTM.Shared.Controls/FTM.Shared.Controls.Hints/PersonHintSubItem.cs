using System.Windows.Forms;
using FTM.Shared.Services;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls.Hints
{
	/// <summary>The hints cell of a person's row: the count of hints found, empty when there are none.</summary>
	public class PersonHintSubItem : ListViewItem.ListViewSubItem
	{
		public PersonHintSubItem(IPerson person)
		{
			Person = person;
			Name = nameof(PersonHintSubItem);
			Text = string.Empty;
		}

		public IPerson Person { get; }

		public HintPriority Priority { get; set; } = HintPriority.Normal;
	}
}
