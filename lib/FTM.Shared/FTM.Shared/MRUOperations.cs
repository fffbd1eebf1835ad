namespace FTM.Shared
{
	/// <summary>What was done to the most-recently-used list (MRUEventArgs.Operation).</summary>
	public enum MRUOperations
	{
		Add,
		Remove
	}
}
