namespace FTM.Data.DB
{
	/// <summary>A saved list as the commands that change it see it: its group in the tree (0 or less before it is saved) and its title.</summary>
	public interface IFilterItem
	{
		long FilterGroupId { get; }
		string FilterTitle { get; }
	}
}
