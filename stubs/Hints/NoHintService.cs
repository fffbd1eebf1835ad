// Stand-in for the remote hint services: the research services that look for records about a
// person are not reachable here, so every provider is off and no hint is ever found.
using System;
using FTM.Shared.Services;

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
	}
}
