/*
 * A Composite UI smart part that edits a list of category names in place. The caller fills it
 * through Categories and then CheckedCategories, and reads both back once the window closes. Add,
 * Rename and Delete take txtName as their input, and selecting an item copies its name into
 * txtName so it can be renamed. GetSmartPartInfo asks the workspace for a fixed modal dialog that
 * uses btnOK and btnCancel as its accept and cancel buttons. Those buttons' DialogResult is what
 * the caller checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// The category editor's window: the tree's categories of one kind, each with a tick. The
	/// user ticks the categories to pick, adds, renames and deletes them; OK or Cancel closes it.
	/// </summary>
	[ToolboxItem(false)]
	[SmartPart]
	public class CategorizeView : UserControl, ISmartPartInfoProvider
	{
		public CategorizeView()
		{
			InitializeComponent();
		}

		/// <summary>The categories as the user left them, in the list's order.</summary>
		public IList<string> Categories
		{
			get { return lstCategories.Items.Cast<string>().ToList(); }
			set
			{
				// Clearing also drops every tick, so CheckedCategories has to be set after this
				// setter, not before.
				lstCategories.Items.Clear();
				foreach (string category in value)
					lstCategories.Items.Add(category);
			}
		}

		/// <summary>The ticked categories.</summary>
		public IList<string> CheckedCategories
		{
			get { return lstCategories.CheckedItems.Cast<string>().ToList(); }
			set
			{
				// Each row is ticked only if value holds its exact name. A null value unticks all
				// rows, and names in value that are not in the list are ignored.
				for (int i = 0; i < lstCategories.Items.Count; i++)
					lstCategories.SetItemChecked(i, value != null && value.Contains((string)lstCategories.Items[i]));
			}
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			ISmartPartInfo info;
			// Builds a window info when the requested type is WindowSmartPartInfo or one of its
			// bases or interfaces. Any other type is created as given.
			if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
			{
				WindowSmartPartInfo spi = new WindowSmartPartInfo();
				spi.Modal = true;
				spi.ControlBox = true;
				spi.MinimizeBox = false;
				spi.MaximizeBox = false;
				spi.Keys["AcceptButton"] = btnOK;
				spi.Keys["CancelButton"] = btnCancel;
				spi.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
				spi.Keys["ShowInTaskBar"] = false;
				spi.Keys["ShowIcon"] = false;
				info = spi;
			}
			else
			{
				info = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
			}
			info.Title = "Categories";
			info.Description = "";
			return info;
		}

		/// <summary>Adds the typed name, ticked, unless the list has it already; then it is ticked.</summary>
		internal void AddCategory(string name)
		{
			name = name.Trim();
			if (name.Length == 0)
				return;
			// For example, " Census " is trimmed to "Census". If "Census" is already at index 2,
			// that row is ticked and selected instead of being added a second time.
			int index = lstCategories.Items.IndexOf(name);
			if (index < 0)
				index = lstCategories.Items.Add(name);
			lstCategories.SetItemChecked(index, true);
			// Selecting the row raises SelectedIndexChanged, which copies the name into txtName.
			// btnAdd_Click clears the box after this call, so the box still ends up empty.
			lstCategories.SelectedIndex = index;
		}

		/// <summary>Gives the selected category the typed name, keeping its tick.</summary>
		internal void RenameSelected(string name)
		{
			name = name.Trim();
			int index = lstCategories.SelectedIndex;
			// The rename is skipped when nothing is selected, the name is blank, or the name is
			// already listed, which keeps the names unique.
			if (index < 0 || name.Length == 0 || lstCategories.Items.Contains(name))
				return;
			// The tick is saved before the item is replaced and restored afterwards, so the
			// renamed row keeps its checked state.
			bool isChecked = lstCategories.GetItemChecked(index);
			lstCategories.Items[index] = name;
			lstCategories.SetItemChecked(index, isChecked);
		}

		internal void DeleteSelected()
		{
			if (lstCategories.SelectedIndex >= 0)
				lstCategories.Items.RemoveAt(lstCategories.SelectedIndex);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			AddCategory(txtName.Text);
			txtName.Clear();
		}

		private void btnRename_Click(object sender, EventArgs e)
		{
			RenameSelected(txtName.Text);
			txtName.Clear();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			DeleteSelected();
		}

		private void lstCategories_SelectedIndexChanged(object sender, EventArgs e)
		{
			// After a delete the selection can be empty; in that case txtName keeps whatever text
			// it had.
			if (lstCategories.SelectedItem != null)
				txtName.Text = (string)lstCategories.SelectedItem;
		}

		private void InitializeComponent()
		{
			this.lstCategories = new System.Windows.Forms.CheckedListBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRename = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstCategories
			// 
			this.lstCategories.CheckOnClick = true;
			this.lstCategories.Location = new System.Drawing.Point(8, 8);
			this.lstCategories.Name = "lstCategories";
			this.lstCategories.Size = new System.Drawing.Size(220, 200);
			this.lstCategories.TabIndex = 0;
			this.lstCategories.SelectedIndexChanged += new System.EventHandler(this.lstCategories_SelectedIndexChanged);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(8, 216);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(220, 20);
			this.txtName.TabIndex = 1;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(236, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "&Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRename
			// 
			this.btnRename.Location = new System.Drawing.Point(236, 37);
			this.btnRename.Name = "btnRename";
			this.btnRename.Size = new System.Drawing.Size(75, 23);
			this.btnRename.TabIndex = 3;
			this.btnRename.Text = "&Rename";
			this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(236, 66);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 4;
			this.btnDelete.Text = "&Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(236, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(236, 213);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// 
			// CategorizeView
			// 
			this.Controls.Add(this.lstCategories);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnRename);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "CategorizeView";
			this.Size = new System.Drawing.Size(320, 244);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.CheckedListBox lstCategories;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRename;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}
