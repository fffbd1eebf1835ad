// Stand-in for FTM.Sync.Manager.SyncManager: the program's sync engine, which keeps the open tree in step with its web tree. There
// is no web tree here, so it holds only what it is given: the link (the state's TreeId) and the web
// tree's id of each linked person.
using System.Collections.Generic;
using System.Threading.Tasks;
using FTM.Shared.Models;
using FTM.Shared.Services;

namespace FTM.Sync.Manager
{
	/// <summary>The sync with the web tree. A person who is not linked throws KeyNotFoundException.</summary>
	public class SyncManager : ISyncService
	{
		private readonly SyncState _state;
		private readonly IDictionary<int, int> _personAmtIds;

		public SyncManager(SyncState state, IDictionary<int, int> personAmtIds)
		{
			_state = state;
			_personAmtIds = personAmtIds;
		}

		public SyncState GetCurrentState() => _state;

		public int GetPersonAmtId(int personId) => _personAmtIds[personId];

		public Task<int> GetPersonAmtIdAsync(int personId) => Task.Run(() => GetPersonAmtId(personId));
	}
}
