namespace FTM.Shared
{
	/// <summary>
	/// Ids of the events written by Utils.InstrumentationTracer.
	/// </summary>
	public enum EventId
	{
		MVC_TreeVaultSync = 12
	}
}
