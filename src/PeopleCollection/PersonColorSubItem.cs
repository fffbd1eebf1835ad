using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common.PeopleCollection
{
	/// <summary>The colour coding cell of a person's row: the colours of the colour groups the person is in.</summary>
	public class PersonColorSubItem : ListViewItem.ListViewSubItem
	{
		public PersonColorSubItem(int personId)
		{
			PersonID = personId;
			Name = nameof(PersonColorSubItem);
			Text = string.Empty;
		}

		public int PersonID { get; }

		public List<Color> PersonColors { get; set; }
	}
}
