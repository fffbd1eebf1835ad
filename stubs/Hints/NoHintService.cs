// Stand-in for the remote hint services: the research services that look for records about a
// person are not reachable here, so every provider is off and no hint is ever found.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Services.Research;
using FTM.Shared.Services;
using MyFamily.Shared.Interfaces;

namespace Hints
{
	public class NoHintService : IHintService
	{
		/// <summary>Never raised: the providers never come on.</summary>
		public event EventHandler<HintProvider> IsEnabledChanged
		{
			add { }
			remove { }
		}

		public bool IsEnabled(HintProvider provider) => false;

		public IEnumerable<HintProvider> EnabledHintProviders => Enumerable.Empty<HintProvider>();

		public Task<Hint> GetHintAsync(HintProvider provider, IPerson person, HintPriority priority, HintRequestSource source, bool useCache) => Task.FromResult<Hint>(null);

		/// <summary>No provider is reachable.</summary>
		public IHintProvider GetHintProvider(HintProvider provider) => null;
	}
}
