using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.Data
{
	/// <summary>The ID a state value stands for: the value itself, or the ID of the record it holds.</summary>
	public static class ID
	{
		public static T Get<T>(object value) where T : struct
		{
			if (value is T id)
				return id;
			if (value is IIdentifiable<T> record)
				return record.ID;
			return default(T);
		}
	}
}
