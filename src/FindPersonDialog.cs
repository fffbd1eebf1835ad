/*
 * A modal person picker built in code. It loads the tree's people, sorted last name first, into a
 * virtual list view that asks for each row only when it is needed. Text in the find box selects
 * the first match FindFirstIndexAmongName returns; otherwise the starting PersonSelected is
 * selected. OK, or a double-click, copies the selected row into PersonSelected and sets the host
 * form's DialogResult to OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Sort;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// The person picker of FindPersonDialogController: everyone in the tree by family name, a find
	/// box that selects the first name containing its text, and OK / Cancel.
	/// </summary>
	[ToolboxItem(false)]
	[SmartPart]
	public class FindPersonDialog : UserControl, ISmartPartInfoProvider
	{
		private readonly TextBox txtFind = new TextBox();
		private readonly ListView lstPeople = new ListView();
		private readonly ColumnHeader colName = new ColumnHeader();
		private readonly ColumnHeader colBirth = new ColumnHeader();
		private readonly Label lblCount = new Label();
		private readonly Button btnOK = new Button();
		private readonly Button btnCancel = new Button();
		private IDataService _dataService;
		private IFtmPersonSortedList _people;

		public FindPersonDialog()
		{
			InitializeComponent();
		}

		[ServiceDependency]
		public IDataService DataService
		{
			set { _dataService = value; }
		}

		/// <summary>The person to start on before the picker is shown, the one chosen after it.</summary>
		public IPerson PersonSelected { get; set; }

		public string FindText { get; set; }

		public string TitleText { get; set; }

		/// <summary>
		/// Builds the controls by hand; OK starts disabled and is enabled by the list's selection
		/// changes, and Cancel closes through its DialogResult.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			txtFind.Location = new Point(8, 8);
			txtFind.Size = new Size(384, 20);
			txtFind.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtFind.Name = "txtFind";
			txtFind.TabIndex = 0;
			txtFind.TextChanged += txtFind_TextChanged;
			colName.Text = "Name";
			colName.Width = 250;
			colBirth.Text = "Birth";
			colBirth.Width = 110;
			lstPeople.Location = new Point(8, 36);
			lstPeople.Size = new Size(384, 230);
			lstPeople.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstPeople.Name = "lstPeople";
			lstPeople.View = View.Details;
			lstPeople.FullRowSelect = true;
			lstPeople.HideSelection = false;
			lstPeople.MultiSelect = false;
			lstPeople.VirtualMode = true;
			lstPeople.Columns.AddRange(new[] { colName, colBirth });
			lstPeople.TabIndex = 1;
			lstPeople.RetrieveVirtualItem += lstPeople_RetrieveVirtualItem;
			lstPeople.SelectedIndexChanged += (s, e) => btnOK.Enabled = lstPeople.SelectedIndices.Count != 0;
			lstPeople.DoubleClick += (s, e) => btnOK_Click(s, e);
			lblCount.Location = new Point(8, 278);
			lblCount.Size = new Size(200, 20);
			lblCount.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			lblCount.Name = "lblCount";
			btnOK.Text = "OK";
			btnOK.Location = new Point(236, 274);
			btnOK.Size = new Size(75, 24);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.Name = "btnOK";
			btnOK.Enabled = false;
			btnOK.TabIndex = 2;
			btnOK.Click += btnOK_Click;
			btnCancel.Text = "Cancel";
			btnCancel.Location = new Point(317, 274);
			btnCancel.Size = new Size(75, 24);
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.Name = "btnCancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.TabIndex = 3;
			Controls.AddRange(new Control[] { txtFind, lstPeople, lblCount, btnOK, btnCancel });
			Name = "FindPersonDialog";
			Size = new Size(400, 306);
			Load += FindPersonDialog_Load;
			ResumeLayout(false);
			PerformLayout();
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			ISmartPartInfo info;
			// A window workspace gets a fixed modal window with OK and Cancel as its accept and
			// cancel buttons; any other info type is created empty and only gets the title.
			if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
			{
				WindowSmartPartInfo spi = new WindowSmartPartInfo();
				spi.Modal = true;
				spi.ControlBox = true;
				spi.MinimizeBox = false;
				spi.MaximizeBox = false;
				spi.Keys["AcceptButton"] = btnOK;
				spi.Keys["CancelButton"] = btnCancel;
				spi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
				spi.Keys["ShowInTaskBar"] = false;
				spi.Keys["ShowIcon"] = false;
				spi.Keys["MinimumSize"] = new Size(360, 240);
				info = spi;
			}
			else
			{
				info = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
			}
			info.Description = "";
			info.Title = string.IsNullOrEmpty(TitleText) ? "Find Person" : TitleText;
			return info;
		}

		private async void FindPersonDialog_Load(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			// The list is fetched once per load; until it arrives _people is null and typing in
			// the find box does nothing.
			_people = await _dataService.People.GetSortedBySortOrder(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending, MyFamily.Shared.PersonFormatInfo.Default);
			// Must match the list, since rows are fetched by index from _people.
			lstPeople.VirtualListSize = _people.Count;
			lblCount.Text = string.Format("{0}: {1}", FTM.Shared.GlobalStrings.Person, _people.Count);
			// Setting the text raises TextChanged, which does the selecting, so a find text wins
			// over PersonSelected.
			if (!string.IsNullOrEmpty(FindText))
				txtFind.Text = FindText;
			else if (PersonSelected != null)
				Select(_people.IndexOf(PersonSelected.ID));
			Cursor = Cursors.Default;
			txtFind.Focus();
		}

		private void lstPeople_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			IPerson person = _people[e.ItemIndex];
			// Each row shows the name in its "L" format and the birth date, or an empty cell when
			// there is no birth fact or date.
			e.Item = new ListViewItem(new[] { person.Name.ToString("L"), person.Birth?.Date?.ToString() ?? "" });
		}

		private void txtFind_TextChanged(object sender, EventArgs e)
		{
			if (_people != null && txtFind.Text.Length != 0)
				Select(_people.FindFirstIndexAmongName(txtFind.Text, true));
		}

		private void Select(int index)
		{
			// Indexes outside the list, such as -1 for no match, leave the selection as it is.
			if (index < 0 || index >= lstPeople.VirtualListSize)
				return;
			lstPeople.SelectedIndices.Clear();
			lstPeople.SelectedIndices.Add(index);
			lstPeople.EnsureVisible(index);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (lstPeople.SelectedIndices.Count == 0)
				return;
			// The parent is the form the workspace hosts the picker in, and setting its
			// DialogResult closes it.
			PersonSelected = _people[lstPeople.SelectedIndices[0]];
			((Form)Parent).DialogResult = DialogResult.OK;
		}
	}
}
