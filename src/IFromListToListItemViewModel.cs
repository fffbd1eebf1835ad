namespace FTM.UI.Common
{
	/// <summary>
	/// An item of the two-list picker (FromListToListViewModel): Key identifies it in the To list,
	/// IsIncluded says which list it is in (null until the picker has matched it), IsSelected
	/// mirrors the list's selection.
	/// </summary>
	public interface IFromListToListItemViewModel
	{
		string Key { get; }

		bool? IsIncluded { get; set; }

		bool IsSelected { get; set; }
	}
}
