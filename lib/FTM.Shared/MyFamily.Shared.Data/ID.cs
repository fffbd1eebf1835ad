namespace MyFamily.Shared.Data
{
	public static class ID
	{
		/// <summary>The record's ID; none for no record.</summary>
		public static T Get<T>(MyFamily.Shared.Interfaces.IIdentifiable<T> item) where T : struct => item == null ? default(T) : item.ID;
	}
}
