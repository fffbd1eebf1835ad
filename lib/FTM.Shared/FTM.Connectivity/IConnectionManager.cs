using System;

namespace FTM.Connectivity
{
	/// <summary>
	/// The connection state of the machine and its change event.
	/// </summary>
	public interface IConnectionManager
	{
		ConnectionState ConnectionState { get; }

		event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChangedEvent;
	}
}
