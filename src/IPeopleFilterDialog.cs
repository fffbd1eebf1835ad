namespace FTM.UI.Common
{
	/// <summary>The people filter dialog as its presenter (PeopleFilterDialogPresenter) sees it.</summary>
	public interface IPeopleFilterDialog
	{
	}
}
