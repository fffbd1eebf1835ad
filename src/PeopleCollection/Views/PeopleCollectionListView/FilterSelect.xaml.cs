/*
 * Window for picking one saved filter; it calls the RemoveIcon extension once the native window
 * has been created.
 */
using System;
using System.Windows;

using FTM.Shared.Controls;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
	/// <summary>
	/// Interaction logic for FilterSelect.xaml
	/// </summary>
	public partial class FilterSelect : Window
	{
		public FilterSelect()
		{
			InitializeComponent();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			this.RemoveIcon();
		}
	}
}
