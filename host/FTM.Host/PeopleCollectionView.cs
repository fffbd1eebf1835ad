using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;

namespace FTM.Host
{
	/// <summary>The people workspace's frame: its Person tab runs the person view, as the start workspace does.</summary>
	public class PeopleCollectionView : CollectionView
	{
		[ServiceDependency]
		public WorkItem WorkItem { get; set; }

		protected override void ViewDetails()
		{
			WorkItem.Commands["People_ViewPerson"].Execute();
		}
	}
}
