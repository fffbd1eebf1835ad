/*
 * Shows the facts of a person or relationship in an owner-drawn, sortable list and reports what
 * the user selects. The host assigns FactContainer (and optionally the RIN fact types) and then
 * calls InitEventGrid, which rebuilds the groups through BuildEventHeaders, places each fact row
 * in a group through GetEventHeader, and sorts with the column sorter. Selection changes go
 * through listEventGrid_SelectedIndexChanged to FactSelected, AutoRINSelected or NullItemSelected,
 * depending on whether the row's Tag is a fact, a fact container or null. Column widths come in as
 * a string array through SetColumnWidths and go back out as a comma-separated string through
 * ColumnWidthsChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

using FTM.Shared;
using FTM.Shared.Controls;

namespace FTM.UI.Common
{
	public partial class EventGrid : UserControl
	{
		/// <summary>
		/// Set only around Items.Clear in InitEventGrid, so the SelectedIndexChanged raised by
		/// clearing the list is ignored rather than reported as an empty selection.
		/// </summary>
		private bool _bClearingList = false;

		private EventGridListViewColumnSorter _lvwColumnSorter;

		/// <summary>
		/// Set by ColumnWidthChanging and cleared by ColumnWidthChanged, so widths are reported
		/// only for changes that first went through the changing event.
		/// </summary>
		private bool _saveColumnWidths;
		/// <summary>
		/// Minimum pixel width, applied both to restored widths and to user drags.
		/// </summary>
		private const int MINCOLWIDTH = 30;

		private bool _keyboardNavigated = false;
		private bool _bFirstRefresh = true;
		/// <summary>
		/// Reset to 0 when a different container is assigned, and updated on each non-empty
		/// selection.
		/// </summary>
		private int _selectedIndex = 0;

		public EventGrid()
		{
			InitializeComponent();

			// The sorter is installed as ListViewItemSorter, so every listEventGrid.Sort() call in
			// this class orders rows through it, ascending at first.
			_lvwColumnSorter = new EventGridListViewColumnSorter();
			_lvwColumnSorter.OrderOfSort = SortOrder.Ascending;
			listEventGrid.ListViewItemSorter = _lvwColumnSorter;
		}

		private IFactContainer _factContainer = null;
		public IFactContainer FactContainer
		{
			set
			{
				// Only a switch to a different container resets the remembered index; the first
				// assignment (field still null) and reassigning an equal container keep it.
				if((_factContainer != null) && !_factContainer.Equals(value))
				{
					_selectedIndex = 0;
				}

				_factContainer = value;
			}
		}

		private IFactType _personRINFactType = null;

		public IFactType PersonRINFactType
		{
			set
			{
				_personRINFactType = value;
			}
		}

		private IFactType _unionRINFactType = null;

		public IFactType UnionRINFactType
		{
			set
			{
				_unionRINFactType = value;
			}
		}

		/// <summary>
		/// Needs FactContainer to be set first; with no container, only the empty-group pass near
		/// the end runs, over whatever rows are already in the list.
		/// </summary>
		public void InitEventGrid()
		{
			if(_factContainer != null)
			{
				listEventGrid.BeginUpdate();

				// Header image indices refer to imgEventList: 1 source, 2 media, 3 notes; image 0
				// (the lock) is used on rows for private facts.
				columnHeaderSource.ImageIndex = 1;
				columnHeaderMedia.ImageIndex = 2;
				columnHeaderNotes.ImageIndex = 3;

				_bClearingList = true;
				listEventGrid.Items.Clear();
				_bClearingList = false;

				// Groups must exist before rows are built, because rows look them up by key
				// ("PersInfo", or a relationship ID as a string), and a missing key gives a row
				// with no group.
				BuildEventHeaders(_factContainer);

				ListViewItem lvi;
				ListViewItem lvRINItem = null;

				bool bHasDate;
				bool bHasPlace;

				// Starts with the container's own facts; for a person, the facts of each
				// relationship are appended below so shared events also appear in the person's
				// list.
				List<IFact> Events = new List<IFact>(_factContainer.Facts.GetAll());

				var p = _factContainer as IPerson;
				if(p is not null)
				{
					var rels = new List<IRelationship>(p.GetRelationships(false));
					// Same comparer as in BuildEventHeaders, so relationships are visited in the
					// same order as their groups were created.
					rels.Sort(new RelationshipDateComparer(FactTypeID.Relationship));
					foreach(var r in rels)
					{
						if(r is null)
						{
							continue;
						}

						var factManager = r.Facts;
						if(factManager is null)
						{
							continue;
						}

						Events.AddRange(factManager.GetAll());

						// With union auto-RIN on and no preferred AutoRINUnion fact stored, a
						// synthetic row shows the generated reference number in the Place column;
						// its Tag is the relationship, so selecting it raises AutoRINSelected
						// instead of FactSelected.
						if(FTM.Shared.Settings.Default.AutoRINUnionEnabled)
						{
							if(factManager.GetPreferred(FactTypeID.AutoRINUnion) is null)
							{
								lvi = new ListViewItem(new string[]
														{
															_unionRINFactType?.ToString() ?? ((int)FactTypeID.PersonAutoRIN).ToString(),
															string.Empty,
															string.Empty,
															string.Empty,
															string.Empty,
															string.Empty,
															string.Empty
														});
								lvi.Group = listEventGrid.Groups[r.ID.ToString()];

								lvi.SubItems[columnHeaderPlace.Index].Text = r.GetAutoReferenceNumber();
								lvi.Tag = r;
								listEventGrid.Items.Add(lvi);
							}
						}
					}

					// The person's synthetic RIN row is built here but kept in lvRINItem and added
					// only after all fact rows.
					if(FTM.Shared.Settings.Default.AutoRINPersonEnabled)
					{
						if(p.Facts.GetPreferred(FactTypeID.PersonAutoRIN) is null)
						{
							lvRINItem = new ListViewItem(new string[]
														 {
															 _personRINFactType?.ToString() ?? ((int)FactTypeID.AutoRINUnion).ToString(),
															 string.Empty,
															 string.Empty,
															 string.Empty,
															 string.Empty,
															 string.Empty,
															 string.Empty
														 });
							lvRINItem.Group = listEventGrid.Groups["PersInfo"];
							lvRINItem.SubItems[columnHeaderPlace.Index].Text = p.GetAutoReferenceNumber();
							lvRINItem.Tag = _factContainer;
						}
					}
				}
				else if(_factContainer is IRelationship r && FTM.Shared.Settings.Default.AutoRINUnionEnabled)
				{
					// For a relationship shown on its own, the same synthetic union row is added,
					// tagged with the container; groups are not displayed here because
					// BuildEventHeaders turns them off for non-persons.
					if(_factContainer.Facts.GetPreferred(FactTypeID.AutoRINUnion) is null)
					{
						lvi = new ListViewItem(new string[]
											   {
												   _unionRINFactType?.ToString() ?? ((int)FactTypeID.PersonAutoRIN).ToString(),
												   string.Empty,
												   string.Empty,
												   string.Empty,
												   string.Empty,
												   string.Empty,
												   string.Empty
											   });

						lvi.Group = listEventGrid.Groups[r.ID.ToString()];
						lvi.SubItems[columnHeaderPlace.Index].Text = r.GetAutoReferenceNumber();
						lvi.Tag = _factContainer;
						listEventGrid.Items.Add(lvi);
					}
				}

				// Facts are ordered by date, then only the first Birth fact found is moved to the
				// end of the list; any later Birth facts keep their date position.
				Events.Sort(new FactDateComparer());
				var birth = Events.FirstOrDefault(a => a.Type?.ID == FactTypeID.Birth);
				if(birth is object)
				{
					Events.Remove(birth);
					Events.Add(birth);
				}

				foreach(var f in Events)
				{
					if(f is null)
					{
						continue;
					}

					var ft = f.Type;
					if(ft is null)
					{
						continue;
					}

					// A type flag counts even when the value is missing: a type whose Info
					// includes FactHasDate, on a fact with a null Date, gives bHasDate true, but
					// the Date column stays empty because of the extra f.Date check below.
					bHasDate = f.Date != null || (int)FactTypeInfo.FactHasDate == ((int)ft.Info & (int)FactTypeInfo.FactHasDate);
					bHasPlace = f.Place != null || (int)FactTypeInfo.FactHasPlace == ((int)ft.Info & (int)FactTypeInfo.FactHasPlace);

					lvi = new ListViewItem(new string[]
											{
												ft.ToString(),
												string.Empty,
												string.Empty,
												string.Empty,
												string.Empty,
												string.Empty,
												string.Empty
											});

					if(_factContainer is IPerson)
					{
						lvi.Group = GetEventHeader(_factContainer, f);
					}

					if(bHasDate && f.Date != null)
					{
						lvi.SubItems[columnHeaderDate.Index].Text = f.ToString("d");
					}

					// Place column text: "PT" format when both flags hold, "t" when only the
					// fact's own Date is set, otherwise the fact's default string.
					if(bHasDate && bHasPlace)
					{
						lvi.SubItems[columnHeaderPlace.Index].Text = f.ToString("PT");
					}
					else if(f.Date != null)
					{
						lvi.SubItems[columnHeaderPlace.Index].Text = f.ToString("t");
					}
					else
					{
						lvi.SubItems[columnHeaderPlace.Index].Text = f.ToString();
					}

					// A count appears only if the fact implements the container interface and the
					// collection is non-null; otherwise the cell is empty.
					lvi.SubItems[columnHeaderSource.Index].Text = ((f as ICitationContainer)?.Citations?.Count)?.ToString() ?? string.Empty;
					lvi.SubItems[columnHeaderMedia.Index].Text = ((f as IMediaContainer)?.Media?.CountAll)?.ToString() ?? string.Empty;
					lvi.SubItems[columnHeaderNotes.Index].Text = ((f as INoteContainer)?.Notes?.Count)?.ToString() ?? string.Empty;

					// If we're looking at a shared event, use the appropriate fact container to init the "preferred" state
					var factContainer = _factContainer;
					// Group tags hold the person for the personal groups and the relationship for
					// shared groups, so a shared fact's preferred state is checked against the
					// relationship's facts; a row with no tagged group falls back to the displayed
					// container.
					if(lvi.Group != null && lvi.Group.Tag is IFactContainer)
					{
						factContainer = (IFactContainer)lvi.Group.Tag;
					}

					if(f.Equals(factContainer.Facts.GetPreferred(ft.ID)))
					{
						lvi.SubItems[columnHeaderPreferred.Index].Text = GlobalStrings.Preferred;
					}

					// The lock image marks private facts, but Change facts get no image even when
					// private.
					lvi.ImageIndex = ft.ID == FactTypeID.Change ? -1 : f.IsPrivate ? 0 : -1;
					lvi.Tag = f;
					listEventGrid.Items.Add(lvi);
				}

				if(lvRINItem != null)
				{
					listEventGrid.Items.Add(lvRINItem);
				}

				// Rows are sorted while updates are still suspended, then drawn once.
				listEventGrid.Sort();
				listEventGrid.EndUpdate();

				// Ensure that the selected item is visible 
				if(listEventGrid.SelectedIndices.Count > 0)
				{
					int index = listEventGrid.SelectedIndices[0];
					if(index >= 0)
					{
						listEventGrid.EnsureVisible(index);
					}
				}
			}

			// Collects the groups that already have rows; a ListView does not show a header for an
			// empty group.
			var groups = new HashSet<ListViewGroup>();
			foreach(var item in listEventGrid.Items.OfType<ListViewItem>())
			{
				groups.Add(item.Group);
			}

			var newItems = new List<ListViewItem>();
			// Each group left without a row gets a blank, untagged row so its header still
			// appears; selecting such a row leads to NullItemSelected, because its Tag is null.
			foreach(var group in listEventGrid.Groups.OfType<ListViewGroup>())
			{
				if(!groups.Contains(group))
				{
					var newItem = new ListViewItem();
					newItem.Group = group;
					groups.Add(group);
					newItems.Add(newItem);
				}
			}

			listEventGrid.Items.AddRange(newItems.ToArray());

			// The list is made visible only after its first population.
			if(_bFirstRefresh)
			{
				_bFirstRefresh = false;
				listEventGrid.Visible = true;
			}
		}

		/// <summary>
		/// Lets the host read and restore the sort columns, for example after SortColumnsChanged
		/// has reported a change.
		/// </summary>
		public int PrimarySortColumn
		{
			get
			{
				return _lvwColumnSorter.PrimarySortColumn;
			}
			set
			{
				_lvwColumnSorter.PrimarySortColumn = value;
			}
		}

		public int SecondarySortColumn
		{
			get
			{
				return _lvwColumnSorter.SecondarySortColumn;
			}
			set
			{
				_lvwColumnSorter.SecondarySortColumn = value;
			}
		}

		public event EventHandler<EventArgs<IFact>> FactSelected;
		/// <summary>
		/// Raises FactSelected only when the selected row holds an IFact; otherwise
		/// OnNullItemSelected runs, which fires only for no selection or a null Tag, so a RIN row
		/// reaching this path raises nothing.
		/// </summary>
		private void OnFactSelected()
		{
			if(FactSelected != null && listEventGrid.SelectedItems.Count > 0 && listEventGrid.SelectedItems[0].Tag != null && listEventGrid.SelectedItems[0].Tag is IFact)
			{
				FactSelected.Invoke(this, new EventArgs<IFact>(listEventGrid.SelectedItems[0].Tag as IFact));
			}
			else
			{
				OnNullItemSelected();
			}
		}

		public event EventHandler<EventArgs<IFactContainer>> AutoRINSelected;

		private void OnAutoRINSelected()
		{
			// Fires only when the selected row's Tag is a fact container, as on the synthetic RIN
			// rows.
			if(AutoRINSelected != null && listEventGrid.SelectedItems.Count > 0 && listEventGrid.SelectedItems[0].Tag != null && listEventGrid.SelectedItems[0].Tag is IFactContainer)
			{
				AutoRINSelected.Invoke(this, new EventArgs<IFactContainer>(listEventGrid.SelectedItems[0].Tag as IFactContainer));
			}
		}

		public event EventHandler<EventArgs> NullItemSelected;

		/// <summary>
		/// Both branches raise the same event: one for a selected row with no Tag (such as a
		/// placeholder group row), one for no selection at all.
		/// </summary>
		private void OnNullItemSelected()
		{
			if(NullItemSelected != null && listEventGrid.SelectedItems.Count > 0 && listEventGrid.SelectedItems[0].Tag == null)
			{
				NullItemSelected(this, EventArgs.Empty);
			}
			else if(NullItemSelected != null && listEventGrid.SelectedItems.Count == 0)
			{
				NullItemSelected(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Relationship-type facts go to the group of the relationship whose facts contain them
		/// (matched with Equals); the listed identity types go to "PersInfo"; everything else goes
		/// to "IndFact". A relationship fact found in no relationship keeps the "Unspecified"
		/// lookup result.
		/// </summary>
		private ListViewGroup GetEventHeader(IFactContainer factContainer, IFact fact)
		{
			ListViewGroup Header = listEventGrid.Groups["Unspecified"];

			if(!(factContainer is IPerson Person))
			{
				return Header;
			}

			if(0 < ((int)(fact.Type.Info & FactTypeInfo.FactIsARelationship)))
			{
				foreach(var rel in Person.GetRelationships(false))
				{
					foreach(var shared_fact in rel.Facts.GetAll())
					{
						if(shared_fact.Equals(fact))
						{
							Header = listEventGrid.Groups[rel.ID.ToString()];
							break;
						}
					}

					// Stops the outer loop as soon as the inner loop has moved Header off the
					// "Unspecified" lookup result.
					if(Header != listEventGrid.Groups["Unspecified"])
					{
						break;
					}
				}
			}
			else if(fact.Type.ID == FactTypeID.Name || fact.Type.ID == FactTypeID.Change || fact.Type.ID == FactTypeID.ReferenceNumber || fact.Type.ID == FactTypeID.AncestralFileNumber || fact.Type.ID == FactTypeID.Sex || fact.Type.ID == FactTypeID.PersonAutoRIN || fact.Type.ID == FactTypeID.Birth)
			{
				Header = listEventGrid.Groups["PersInfo"];
			}
			else
			{
				// Default
				Header = listEventGrid.Groups["IndFact"];
			}

			return Header;
		}

		/// <summary>
		/// Groups are keyed "PersInfo", "IndFact" and each relationship's ID string, matching the
		/// lookups in InitEventGrid and GetEventHeader; every Tag is set so preferred-fact checks
		/// use the right container.
		/// </summary>
		private void BuildEventHeaders(IFactContainer _factContainer)
		{
			// Event groups only applicable in PersonView
			if(_factContainer is IPerson)
			{
				IPerson Person = _factContainer as IPerson;

				listEventGrid.ShowGroups = true;
				listEventGrid.Groups.Clear();
				ListViewGroup Header = listEventGrid.Groups.Add("PersInfo", GlobalStrings.PersonalInformation);
				Header.Tag = Person;

				Header = listEventGrid.Groups.Add("IndFact", GlobalStrings.IndividualFacts);
				Header.Tag = Person;

				var rels = new List<IRelationship>(Person.GetRelationships(false));
				rels.Sort(new RelationshipDateComparer(FactTypeID.Relationship));

				foreach(var rel in rels)
				{
					IPerson RelParty = null;
					// The other party is whichever side of the relationship is not this person; if
					// the person matches neither side, RelParty stays null and the unspecified
					// header is used.
					if(Person != null && Person.Equals(rel.Primary))
					{
						RelParty = rel.Secondary;
					}
					else if(Person != null && Person.Equals(rel.Secondary))
					{
						RelParty = rel.Primary;
					}

					if(RelParty == null)
					{
						// do not add shared header with unspecified if there are no events for display
						if((rel.Facts?.Count ?? 0) <= 0)
						{
							continue;
						}

						Header = listEventGrid.Groups.Add(rel.ID.ToString(), GlobalStrings.SharedFactWithUnspecified);
					}
					else
					{
						Header = listEventGrid.Groups.Add(rel.ID.ToString(), string.Format(GlobalStrings.SharedFactWith, RelParty.Name.ToString()));
					}

					Header.Tag = rel;
				}
			}
			else
			{
				listEventGrid.ShowGroups = false;
			}
		}

		/// <summary>
		/// Selects the row holding the fact with this ID, or the first row when the ID is invalid
		/// or not found. Any exception is swallowed, so a failed selection leaves the list as it
		/// was.
		/// </summary>
		public void SelectFactByID(FactID value)
		{
			try
			{
				if(listEventGrid?.Disposing == false)
				{
					bool bMatchFound = false;
					int Count = listEventGrid.Items.Count;

					if(value.IsValid && Count > 0)
					{
						foreach(ListViewItem lvi in listEventGrid.Items)
						{
							if(lvi?.Tag != null)
							{
								if(lvi.Tag is IFact f)
								{
									if(f.ID == value)
									{
										// With MultiSelect off, selecting this row clears any
										// other selection.
										lvi.Selected = true;
										lvi.EnsureVisible();
										listEventGrid.FocusedItem = lvi;
										bMatchFound = true;
										break;
									}
								}
							}
						}
					}

					// Fallback example: when the requested fact is gone after a rebuild, the first
					// row after sorting is chosen, which may be a RIN or placeholder row.
					if(!bMatchFound && Count > 0)
					{
						listEventGrid.Items[0].Selected = true;
						listEventGrid.Items[0].EnsureVisible();
						listEventGrid.FocusedItem = listEventGrid.Items[0];
					}

					// SelectedIndexChanged also updates _selectedFactID when a fact row is
					// selected, so this check can skip a notification when the requested fact is
					// already the recorded one.
					if(_selectedFactID != value)
					{
						OnFactSelected();
					}
				}
			}
			catch
			{
			}
		}

		private FactID _selectedFactID = 0;

		/// <summary>
		/// Matches rows by reference, since == on interface-typed operands compares references, and
		/// stops at the first hit.
		/// </summary>
		public void SelectAutoRinFact(IFactContainer fc)
		{
			if(fc != null)
			{
				foreach(ListViewItem lvi in listEventGrid.Items)
				{
					if(lvi.Tag != null && (lvi.Tag as IFactContainer) == fc)
					{
						lvi.Selected = true;
						lvi.EnsureVisible();
						listEventGrid.FocusedItem = lvi;
						OnAutoRINSelected();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Null when nothing is selected or when the selected row is a RIN or placeholder row.
		/// </summary>
		public IFact SelectedFact
		{
			get
			{
				if(listEventGrid.SelectedItems.Count > 0)
				{
					return listEventGrid.SelectedItems[0].Tag as IFact;
				}
				return null;
			}
		}

		private void listEventGrid_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			listEventGrid.BeginUpdate();

			// Clicking the primary column again only reverses the direction.
			if(e.Column == _lvwColumnSorter.PrimarySortColumn)
			{
				// Reverse the current sort direction for this column.

				if(_lvwColumnSorter.OrderOfSort == SortOrder.Ascending)
				{
					_lvwColumnSorter.OrderOfSort = SortOrder.Descending;
				}
				else
				{
					_lvwColumnSorter.OrderOfSort = SortOrder.Ascending;
				}
			}
			else
			{
				// A new column becomes primary and the old primary becomes secondary: sorted by
				// Date (column 1), a click on Place (column 2) gives primary 2, secondary 1,
				// ascending.
				_lvwColumnSorter.SecondarySortColumn = _lvwColumnSorter.PrimarySortColumn;
				_lvwColumnSorter.PrimarySortColumn = e.Column;

				// Set the column number that is to be sorted; default to ascending.
				_lvwColumnSorter.OrderOfSort = SortOrder.Ascending;

				OnSortColumnsChanged();
			}

			// Perform the sort with these new sort options.
			listEventGrid.Sort();
			listEventGrid.EndUpdate();
		}

		public event System.EventHandler SortColumnsChanged;

		private void OnSortColumnsChanged()
		{
			SortColumnsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// With null, Event and Date are sized to their content and clamped to 30–300 and 30–200
		/// pixels; otherwise each entry sets the column at its position, at least MINCOLWIDTH wide,
		/// extra entries are ignored, and int.Parse throws on non-numeric text.
		/// </summary>
		public void SetColumnWidths(String[] widths)
		{
			listEventGrid.BeginUpdate();

			const int Padding = 4;

			if(widths == null)
			{
				// Adjust the first 2 columns to have a bit more wriggle room than has been given to them
				// This is just to get them looking decent at initial setup
				int index = columnHeaderEvent.DisplayIndex;
				listEventGrid.Columns[index].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
				listEventGrid.Columns[index].Width = Math.Max(MINCOLWIDTH, listEventGrid.Columns[index].Width);
				listEventGrid.Columns[index].Width = Math.Min(300, listEventGrid.Columns[index].Width);

				index = columnHeaderDate.DisplayIndex;
				listEventGrid.Columns[index].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
				listEventGrid.Columns[index].Width = Math.Max(MINCOLWIDTH, listEventGrid.Columns[index].Width);
				listEventGrid.Columns[index].Width = Math.Min(200, listEventGrid.Columns[index].Width);
			}
			else
			{
				for(int i = 0; i < widths.Length; i++)
				{
					if(i < listEventGrid.Columns.Count)
					{
						listEventGrid.Columns[i].Width = Math.Max(MINCOLWIDTH, int.Parse(widths[i]));
					}
				}
			}

			// Place takes the remaining width and overrides any saved width for it: client width
			// 800, other columns 150+90+40+40+40+60=420, scroll bar 17, padding 4 give
			// 800-420-17-4=359, and never less than 75.
			int widthPlace = ClientRectangle.Width
				- columnHeaderEvent.Width
				- columnHeaderDate.Width
				- columnHeaderSource.Width
				- columnHeaderMedia.Width
				- columnHeaderNotes.Width
				- columnHeaderPreferred.Width
				- SystemInformation.VerticalScrollBarWidth
				- Padding;

			columnHeaderPlace.Width = Math.Max(75, widthPlace);

			listEventGrid.EndUpdate();
		}

		private void listEventGrid_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if(listEventGrid.Created && _saveColumnWidths)
			{
				_saveColumnWidths = false;

				// Widths are joined in column order, e.g. "150,90,359,40,40,40,60", the format
				// SetColumnWidths reads back.
				string strWidths = string.Empty;
				foreach(ColumnHeader col in listEventGrid.Columns)
				{
					if(!string.IsNullOrEmpty(strWidths))
					{
						strWidths += ",";
					}
					strWidths += col.Width.ToString();
				}

				OnColumnWidthsChanged(strWidths);
			}
		}

		private void listEventGrid_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			// Drags below the minimum are cancelled, leaving the column at MINCOLWIDTH.
			if(e.NewWidth < MINCOLWIDTH)
			{
				e.Cancel = true;
				e.NewWidth = MINCOLWIDTH;
			}

			_saveColumnWidths = true;
		}

		public event EventHandler<EventArgs<string>> ColumnWidthsChanged;

		private void OnColumnWidthsChanged(string columnWidths)
		{
			if(ColumnWidthsChanged != null)
			{
				ColumnWidthsChanged(this, new EventArgs<string>(columnWidths));
			}
		}

		private void listEventGrid_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseDoubleClick(e);
		}

		private void listEventGrid_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Ignored while InitEventGrid clears the list, so clearing raises no null selection.
			if(_bClearingList)
			{
				return;
			}

			if(listEventGrid.SelectedItems.Count <= 0)
			{
				OnNullItemSelected();
				return;
			}

			if(listEventGrid.SelectedIndices.Count > 0)
			{
				if(_keyboardNavigated)
				{
					_keyboardNavigated = false;
				}

				// Records the row position and, below, routes by Tag type: a fact updates
				// _selectedFactID and raises FactSelected; a container resets it to 0 and raises
				// AutoRINSelected; anything else raises NullItemSelected.
				_selectedIndex = listEventGrid.SelectedIndices[0];

				IFact f = null;
				if(listEventGrid.Items.Count > 0)
				{
					f = listEventGrid.SelectedItems[0].Tag as IFact;
				}

				if(f != null)
				{
					_selectedFactID = f.ID;
					OnFactSelected();
				}
				else
				{
					_selectedFactID = 0;

					IFactContainer fc = null;
					if(listEventGrid.Items.Count > 0)
					{
						fc = listEventGrid.SelectedItems[0].Tag as IFactContainer;
					}

					if(fc != null)
					{
						OnAutoRINSelected();
					}
					else
					{
						OnNullItemSelected();
					}
				}
			}
		}

		private void listEventGrid_MouseClick(object sender, MouseEventArgs e)
		{
			Point p = listEventGrid.PointToClient(Control.MousePosition);
			listEventGrid.GetItemAt(p.X, p.Y);
		}

		private void listEventGrid_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// The flag is set for arrow keys here and cleared on the next selection change.
			if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				_keyboardNavigated = true;
			}
		}

		private void listEventGrid_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e)
		{
			// The first column reserves a slot for the lock image from SmallImageList and shifts
			// its text right of that slot when there is text.
			if(e.ColumnIndex == 0)
			{
				Rectangle iconRect = e.Bounds;
				iconRect.Width = listEventGrid.SmallImageList.ImageSize.Width;
				iconRect.Height = listEventGrid.SmallImageList.ImageSize.Height;
				iconRect.X += 4;
				iconRect.Y += 1;

				if(e.Item.ImageIndex >= 0)
				{
					listEventGrid.DrawImage(e.Graphics,
						iconRect,
						e.BackColor,
						listEventGrid.SmallImageList.Images[e.Item.ImageIndex],
						e.Item.Selected);
				}

				Rectangle textRect = e.Bounds;
				Rectangle rectBackground = e.Bounds;
				if(!string.IsNullOrEmpty(e.SubItem.Text))
				{
					rectBackground.X += iconRect.X + iconRect.Width;
					textRect.X += iconRect.X + iconRect.Width;
					textRect.Width -= 14;
				}
				// When the item is not focused, the background fill is narrowed by its X offset.
				if((e.State & ListViewItemStates.Focused) != ListViewItemStates.Focused)
					rectBackground.Width -= rectBackground.X;
				listEventGrid.FillRectangle(e.Graphics, rectBackground, e.BackColor);
				textRect.Offset(-1, 2);
				// NoPrefix shows '&' literally, and WordEllipsis cuts overlong text, whose full
				// value the tooltip in listEventGrid_MouseMove shows.
				TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, textRect, e.ForeColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.WordEllipsis);
			}
			else
			{
				Rectangle textRect = e.Bounds;

				listEventGrid.FillRectangle(e.Graphics, e.Bounds, e.BackColor);

				// Centered columns use the list's own text drawing; others are inset by 4 pixels
				// and drawn like the first column.
				if(listEventGrid.Columns[e.ColumnIndex].TextAlign == HorizontalAlignment.Center)
				{
					listEventGrid.DrawText(e.Graphics, textRect, e.ForeColor, e.SubItem.Text, true);
				}
				else
				{
					textRect.X += 4;
					textRect.Offset(-1, 2);
					TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, textRect, e.ForeColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.WordEllipsis);
				}
			}
		}

		private void listEventGrid_KeyUp(object sender, KeyEventArgs e)
		{
			OnKeyUp(e);
		}

		private void EventGrid_Load(object sender, EventArgs e)
		{
			// Once the control loads, reselects the remembered fact, or the first row when none
			// matches.
			SelectFactByID(_selectedFactID);
		}

		/// <summary>
		/// MouseMove can fire without the pointer moving; comparing screen positions skips
		/// rebuilding the tooltip in that case.
		/// </summary>
		private Point? oldPoint;

		private void listEventGrid_MouseMove(object sender, MouseEventArgs e)
		{
			//Ignore the move event if mouse points are the same
			if(oldPoint.HasValue && oldPoint.Value.Equals(Control.MousePosition))
			{
				return;
			}

			//Store the mouse coordinates
			oldPoint = Control.MousePosition;

			Point p = listEventGrid.PointToClient(Control.MousePosition);
			// Hit-tests the cell under the pointer: blank text removes and disposes any tooltip,
			// otherwise a new ToolTip is created for each real move and shows the cell's full
			// text.
			var text = listEventGrid.HitTest(p).SubItem?.Text;
			if(string.IsNullOrWhiteSpace(text))
			{
				if(_toolTip is null)
				{
					return;
				}

				_toolTip.RemoveAll();
				_toolTip.Popup -= ToolTip_Popup;

				_toolTip.Dispose();
				_toolTip = null;
			}
			else
			{
				_toolTip?.Dispose();
				_toolTip = new ToolTip();

				_toolTip.Popup += ToolTip_Popup;

				_toolTip.Show(text, listEventGrid);
			}
		}

		private ToolTip _toolTip;

		/// <summary>
		/// Clamps the tooltip to the current screen, less 20 pixels: a 2500-pixel-wide tip on a
		/// 1920-pixel screen becomes 1900 wide.
		/// </summary>
		private void ToolTip_Popup(object sender, PopupEventArgs e)
		{
			var rect = Screen.FromControl(this).Bounds;
			var size = e.ToolTipSize;
			if(size.Width > rect.Width)
			{
				size.Width = rect.Width - 20;
			}

			if(size.Height > rect.Height)
			{
				size.Height = rect.Height - 20;
			}

			e.ToolTipSize = size;
		}
	}
}
