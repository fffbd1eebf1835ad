/*
 * Carries the state before and after a change; when raised by ConnectionManager.SetState, the two
 * always differ.
 */
using System;

namespace FTM.Connectivity
{
	public class ConnectionStateChangedEventArgs : EventArgs
	{
		public ConnectionStateChangedEventArgs(ConnectionState previousState, ConnectionState currentState)
		{
			PreviousState = previousState;
			CurrentState = currentState;
		}

		public ConnectionState PreviousState { get; }

		public ConnectionState CurrentState { get; }
	}
}
