using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared
{
	/// <summary>
	/// Puts a work item's state back as it was when this was created: on Dispose, names added
	/// since are removed and changed values restored.
	/// </summary>
	public class VolatileState : IDisposable
	{
		private readonly State _state;
		private readonly Dictionary<string, object> _saved;

		public VolatileState(State state)
		{
			_state = state;
			_saved = state.Keys.ToDictionary(key => key, key => state[key]);
		}

		public void Dispose()
		{
			foreach (var key in _state.Keys.ToList())
			{
				if (!_saved.ContainsKey(key))
				{
					_state.Remove(key);
				}
			}

			foreach (var pair in _saved)
			{
				_state[pair.Key] = pair.Value;
			}
		}
	}
}
