/*
 * Tracks whether the machine has a network and raises ConnectionStateChangedEvent on each change.
 * The parameterless constructor seeds the state from a probe and then follows NetworkChange, while
 * the other constructor only sets the state. SetState is the one path that changes it, from the
 * system event or a caller.
 */
using System;
using System.Net.NetworkInformation;

namespace FTM.Connectivity
{
	/// <summary>
	/// Follows the machine's network availability (no traffic is sent). SetState changes the
	/// state by hand, as when the program is told to work offline.
	/// </summary>
	public class ConnectionManager : IConnectionManager, IDisposable
	{
		private ConnectionState _state;

		public ConnectionManager()
			: this(IsNetworkAvailable() ? ConnectionState.Connected : ConnectionState.Disconnected)
		{
			NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
		}

		public ConnectionManager(ConnectionState state)
		{
			_state = state;
		}

		public ConnectionState ConnectionState => _state;

		public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChangedEvent;

		public void SetState(ConnectionState state)
		{
			// A repeated state is a no-op, so no event fires for it.
			if (_state == state)
			{
				return;
			}
			var previous = _state;
			_state = state;
			ConnectionStateChangedEvent?.Invoke(this, new ConnectionStateChangedEventArgs(previous, state));
		}

		public void Dispose()
		{
			NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
		}

		private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			SetState(e.IsAvailable ? ConnectionState.Connected : ConnectionState.Disconnected);
		}

		private static bool IsNetworkAvailable()
		{
			try
			{
				return NetworkInterface.GetIsNetworkAvailable();
			}
			catch (Exception)
			{
				// A probe that throws counts as no network, so construction still succeeds.
				return false;
			}
		}
	}
}
