namespace FTM.Connectivity
{
	/// <summary>
	/// Whether the program can reach the network. `Online` callers are pointed at `Connected`.
	/// </summary>
	public enum ConnectionState
	{
		Disconnected,
		Connected
	}
}
