using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FTM.Services.Research;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Services
{
	/// <summary>The research services that look for records about a person.</summary>
	public enum HintProvider
	{
		FamilySearch,
		FenberaDotCom,
		Findmypast
	}

	/// <summary>How soon a person's hints are wanted: High for the selected person, Low for people out of view.</summary>
	public enum HintPriority
	{
		Low,
		Normal,
		High
	}

	/// <summary>
	/// The hints of the remote research services. IsEnabledChanged tells that a provider was
	/// switched on or off.
	/// </summary>
	public interface IHintService
	{
		event EventHandler<HintProvider> IsEnabledChanged;

		bool IsEnabled(HintProvider provider);

		/// <summary>The providers switched on.</summary>
		IEnumerable<HintProvider> EnabledHintProviders { get; }

		/// <summary>The provider's hints of the person; null when there are none to tell.</summary>
		Task<Hint> GetHintAsync(HintProvider provider, IPerson person, HintPriority priority, HintRequestSource source, bool useCache);

		IHintProvider GetHintProvider(HintProvider provider);
	}
}
