using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// Adds or edits a task: its text, priority (0 high, 1 medium, 2 low), due date, completion and
	/// categories. The categories are typed separated by commas, or picked from the tree's task
	/// categories with the category editor, which the module's CategoyEditCategories command runs
	/// on the given work item.
	/// </summary>
	public class AddEditTaskDialog : Form
	{
		private readonly WorkItem _workItem;
		private readonly TextBox txtText = new TextBox();
		private readonly ComboBox cbPriority = new ComboBox();
		private readonly DateTimePicker dtpDueDate = new DateTimePicker();
		private readonly CheckBox chkComplete = new CheckBox();
		private readonly TextBox txtCategories = new TextBox();
		private readonly Button btnCategories = new Button();
		private readonly Button btnOK = new Button();
		private readonly Button btnCancel = new Button();

		public AddEditTaskDialog(WorkItem workItem)
		{
			_workItem = workItem;

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 250);

			AddLabel("Task:", 12);
			txtText.SetBounds(100, 12, 308, 60);
			txtText.Multiline = true;
			txtText.Name = "txtText";
			AddLabel("Priority:", 82);
			cbPriority.SetBounds(100, 80, 150, 21);
			cbPriority.DropDownStyle = ComboBoxStyle.DropDownList;
			cbPriority.Items.AddRange(new object[] { GlobalStrings.TaskPriorityHeader1, GlobalStrings.TaskPriorityHeader2, GlobalStrings.TaskPriorityHeader3 });
			cbPriority.SelectedIndex = 1;
			cbPriority.Name = "cbPriority";
			AddLabel("Due date:", 112);
			dtpDueDate.SetBounds(100, 110, 150, 21);
			dtpDueDate.ShowCheckBox = true;
			dtpDueDate.Checked = false;
			dtpDueDate.Format = DateTimePickerFormat.Short;
			dtpDueDate.Name = "dtpDueDate";
			chkComplete.SetBounds(100, 140, 200, 21);
			chkComplete.Text = GlobalStrings.TaskStatusComplete;
			chkComplete.Name = "chkComplete";
			AddLabel("Categories:", 172);
			txtCategories.SetBounds(100, 170, 226, 21);
			txtCategories.Name = "txtCategories";
			btnCategories.SetBounds(332, 169, 76, 23);
			btnCategories.Text = "Edit...";
			btnCategories.Name = "btnCategories";
			btnCategories.Click += btnCategories_Click;
			btnOK.SetBounds(252, 215, 75, 23);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.SetBounds(333, 215, 75, 23);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { txtText, cbPriority, dtpDueDate, chkComplete, txtCategories, btnCategories, btnOK, btnCancel });
		}

		private void AddLabel(string text, int top)
		{
			Controls.Add(new Label { Text = text, AutoSize = true, Location = new Point(12, top + 3) });
		}

		public string DialogTitle
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>The task being edited; its values fill the fields.</summary>
		public ITask Task
		{
			set
			{
				txtText.Text = value.Text;
				cbPriority.SelectedIndex = value.Priority;
				dtpDueDate.Checked = value.DueDate.HasValue;
				if (value.DueDate.HasValue)
					dtpDueDate.Value = value.DueDate.Value;
				chkComplete.Checked = value.IsComplete;
			}
		}

		/// <summary>The values in the fields.</summary>
		public TaskData TaskData
		{
			get
			{
				return new TaskData
				{
					Text = txtText.Text,
					Priority = cbPriority.SelectedIndex,
					DueDate = dtpDueDate.Checked ? dtpDueDate.Value.Date : (DateTime?)null,
					Complete = chkComplete.Checked
				};
			}
			set
			{
				txtText.Text = value.Text;
				cbPriority.SelectedIndex = value.Priority;
				dtpDueDate.Checked = value.DueDate.HasValue;
				if (value.DueDate.HasValue)
					dtpDueDate.Value = value.DueDate.Value;
				chkComplete.Checked = value.Complete;
			}
		}

		/// <summary>The categories in the field; setting null empties it.</summary>
		public List<string> CategoryList
		{
			get
			{
				return txtCategories.Text.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
			}
			set
			{
				txtCategories.Text = value == null ? string.Empty : string.Join(GlobalStrings.TaskCategorySeparator, value);
			}
		}

		private void btnCategories_Click(object sender, EventArgs e)
		{
			// The editor lists the task categories with the task's own ticked; the work item's kind is
			// kept, and the task's categories don't stay in its state.
			object categoryType = _workItem.State["CategoryType"];
			_workItem.State["CategoryType"] = "Task";
			_workItem.State["SelectedCategories"] = CategoryList;
			_workItem.RootWorkItem.Commands["CategoyEditCategories"].Execute();
			_workItem.State["CategoryType"] = categoryType;
			IList<string> selected = _workItem.State["SelectedCategories"] as IList<string>;
			_workItem.State["SelectedCategories"] = null;
			if (selected != null)
				CategoryList = new List<string>(selected);
		}
	}
}
