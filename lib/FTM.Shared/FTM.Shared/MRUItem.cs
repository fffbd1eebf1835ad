namespace FTM.Shared
{
	/// <summary>An entry of the most-recently-used list (MRUEventArgs.Item).</summary>
	public class MRUItem
	{
	}
}
