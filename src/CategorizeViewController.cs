using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// Controller of the category editor that the module's CategoyEditCategories command runs.
	/// Its state holds the CategoryType (the kind of categories), the SelectedMedia and
	/// UseAlternateFlowForEditCategoryDialog, copied from the caller's state.
	/// </summary>
	public class CategorizeViewController : WorkItemController
	{
		private CategorizeView _view;

		public bool UseAlternateFlowForEditCategoryDialog { get; private set; }

		/// <summary>The ticked categories; null when the editor was cancelled.</summary>
		public IList<String> SelectedCategories { get; private set; }

		/// <summary>
		/// Alternate flow: writes the user's additions, renames and deletions to the tree's
		/// categories. Null when the editor was cancelled.
		/// </summary>
		public Action CategoryApplyActions { get; private set; }

		/// <summary>Alternate flow: sets and returns SelectedCategories.</summary>
		public Func<IList<String>> GetSelectedCategoriesFunc { get; private set; }

		/// <summary>
		/// Shows the editor modally over the tree's categories of the state's CategoryType and the
		/// caller's SelectedCategories (its own), those ticked. On OK the normal flow writes the edits
		/// (a new own category too) to the tree and sets SelectedCategories; the alternate flow leaves
		/// both to CategoryApplyActions and GetSelectedCategoriesFunc.
		/// </summary>
		public override void Run()
		{
			UseAlternateFlowForEditCategoryDialog = (WorkItem.State["UseAlternateFlowForEditCategoryDialog"] as bool?) ?? false;
			ICategoryContainer tree = WorkItem.Services.Get<IDataService>() as ICategoryContainer;
			ICollection<string> categories = tree != null ? tree.GetCategories(Convert.ToString(WorkItem.State["CategoryType"])) : new List<string>();
			IList<string> original = categories.ToList();

			_view = WorkItem.Items.AddNew<CategorizeView>();
			IList<string> own = WorkItem.Parent.State["SelectedCategories"] as IList<string> ?? new List<string>();
			_view.Categories = original.Union(own).ToList();
			_view.CheckedCategories = own;
			WorkItem.Workspaces["ModalWindows"].Show(_view);
			bool ok = (_view.Parent as Form).DialogResult == DialogResult.OK;
			IList<string> edited = _view.Categories;
			IList<string> ticked = ok ? _view.CheckedCategories : null;

			Action apply = () =>
			{
				foreach (string category in original.Except(edited))
					categories.Remove(category);
				foreach (string category in edited.Except(original))
					categories.Add(category);
			};
			if (!UseAlternateFlowForEditCategoryDialog)
			{
				if (ok)
					apply();
				SelectedCategories = ticked;
				return;
			}
			CategoryApplyActions = ok ? apply : null;
			GetSelectedCategoriesFunc = () =>
			{
				SelectedCategories = ticked;
				return SelectedCategories;
			};
		}
	}
}
