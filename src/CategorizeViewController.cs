using System;
using System.Collections.Generic;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{
	/// <summary>
	/// Controller of the category editor that the module's CategoyEditCategories command runs.
	/// </summary>
	public class CategorizeViewController : WorkItemController
	{
		public bool UseAlternateFlowForEditCategoryDialog { get; private set; }

		public IList<String> SelectedCategories { get; private set; }

		public object CategoryApplyActions { get; private set; }

		public Func<IList<String>> GetSelectedCategoriesFunc { get; private set; }
	}
}
