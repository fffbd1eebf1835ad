namespace FTM.People.Collection
{
	/// <summary>The filter-in/out criteria picker as its presenter sees it.</summary>
	public interface IPeopleFilterInOutDialog
	{
		object Json { get; }
	}
}
