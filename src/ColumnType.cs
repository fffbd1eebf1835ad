namespace FTM.UI.Common
{
	/// <summary>
	/// The columns of a person list, kept in each column's Tag. The values are the slots of
	/// PersonListView's column index table, so they stay 0 to 4.
	/// </summary>
	public enum ColumnType : short
	{
		Name = 0,
		Color = 1,
		Hints = 2,
		FSID = 3,
		Date = 4
	}
}
