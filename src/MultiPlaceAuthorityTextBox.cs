/*
 * Control that collects several places: a place text box sits above a list, and each place the
 * text box produces is moved into the list, with duplicates skipped by Equals. PlaceCountChanged
 * fires on each add or removal, and ItemSelected reports whether the list has a selection after it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MyFamily.Shared;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	using NetSpell.SpellChecker;

	[ToolboxItem(false)]
	public partial class MultiPlaceAuthorityTextBox : UserControl
	{
		public MultiPlaceAuthorityTextBox()
		{
			InitializeComponent();

			this.textBox1.IncludePlacesInFile = false;

			this.listBox1.SelectedIndexChanged +=
				new EventHandler(listBox1_SelectedIndexChanged);
		}

		public event EventHandler PlaceCountChanged;

		public event EventHandler<EventArgs<Boolean>> ItemSelected;

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ItemSelected != null)
			{
				ItemSelected(this, new EventArgs<bool>(this.listBox1.SelectedItem != null));
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<IPlaceName> PlaceNames
		{
			get
			{
				List<IPlaceName> items = new List<IPlaceName>();
				foreach (object item in this.listBox1.Items)
				{
					if (item is IPlaceName)
					{
						items.Add(item as IPlaceName);
					}
				}

				return items;
			}
			// Appends to the existing items rather than replacing them; a null or empty list adds
			// nothing.
			set
			{
				if (value != null && value.Count > 0)
				{
					foreach (IPlaceName item in value)
					{
						this.listBox1.Items.Add(item);
					}
				}
			}
		}

		private void OnPlaceCountChanged()
		{
			if (this.PlaceCountChanged != null)
			{
				this.PlaceCountChanged(this, EventArgs.Empty);
			}
		}

		public void DeleteSelectedItem()
		{
			if (this.listBox1.Items.Count == 0)
			{
				this.textBox1.Clear();
			}

			int previouslySelectedIndex = this.listBox1.SelectedIndex;

			if (listBox1.SelectedIndex >= 0
				&& listBox1.Items.Count > listBox1.SelectedIndex)
			{
				this.listBox1.Items.RemoveAt(this.listBox1.SelectedIndex);
				this.OnPlaceCountChanged();

				// Keeps the selection at the same position, or moves it to the new last item when
				// the removed one was last. With three items, deleting index 2 leaves two, so
				// index 1 is selected; deleting the only item selects -1.
				if (listBox1.Items.Count >= previouslySelectedIndex + 1)
				{
					this.listBox1.SelectedIndex = previouslySelectedIndex;
				}
				else if (listBox1.Items.Count < previouslySelectedIndex + 1)
				{
					this.listBox1.SelectedIndex = listBox1.Items.Count - 1;
				}
			}
			this.listBox1.Focus();
		}

		private void textBox1_PlaceChanged(object sender, EventArgs e)
		{
			// A place with a non-null Code is accepted and the text box is cleared for the next
			// entry; a place without one falls through to the invalid-place message.
			if (this.textBox1.PlaceName != null)
			{
				if (textBox1.PlaceName.Code != null)
				{
					Boolean isDuplicate = false;
					foreach (IPlaceName p in this.listBox1.Items)
					{
						if (p.Equals(textBox1.PlaceName))
						{
							isDuplicate = true;
							break;
						}
					}

					if (isDuplicate == false)
					{
						this.listBox1.Items.Add(textBox1.PlaceName);
						this.OnPlaceCountChanged();
					}

					this.textBox1.PlaceName = null;
					this.textBox1.Focus();
					return;
				}
			}

			if (this.textBox1.PlaceName != null)
			{
				MessageBox.Show(GlobalStrings.ThisIsNotAValidPlaceName, GlobalStrings.InvalidPlaceName);
			}
		}

		private void textBox1_Enter(object sender, EventArgs e)
		{
			this.listBox1.SelectedIndex = -1;
		}

		internal void TakeFocus()
		{
			this.listBox1.SelectedIndex = -1;
		}

		/// <summary>
		/// Entering the list when it has items but no selection selects the first item; entering
		/// the text box clears the selection again.
		/// </summary>
		private void listBox1_Enter(object sender, EventArgs e)
		{
			if (this.listBox1.Items.Count > 0
				&& this.listBox1.SelectedIndex < 0)
			{
				this.listBox1.SelectedIndex = 0;
			}
		}

		private void listBox1_MouseMove(object sender, MouseEventArgs e)
		{
			int index = this.listBox1.IndexFromPoint(e.X, e.Y);
			// The tooltip is set only when its text would change, so moving the mouse within one
			// item does not reset it each time.
			if (index >= 0 && index < listBox1.Items.Count && this.toolTip1.GetToolTip(this.listBox1) != this.listBox1.Items[index].ToString())
			{
				this.toolTip1.SetToolTip(this.listBox1, this.listBox1.Items[index].ToString());
			}
		}
	}
}
