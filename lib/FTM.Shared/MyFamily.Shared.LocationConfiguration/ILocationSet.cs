/*
 * Declares the read-only set of page and service addresses as Uri properties, so callers get each
 * address from one object instead of building it; LocationProvider implements it by resolving a
 * fixed relative path against its base address. Some pages appear as separate members with Dev,
 * QA, Stage, Pentest or Prod suffixes, so a caller picks a variant by choosing the member.
 */
using System;

namespace MyFamily.Shared.LocationConfiguration
{
	/// <summary>
	/// The set of addresses a LocationProvider gives.
	/// </summary>
	public interface ILocationSet
	{
		Uri CloudCGLookupURL { get; }

		Uri DownlodadIE11URL { get; }

		Uri FenberaOffers { get; }

		Uri GarrivikPrivacyPolicyURL { get; }

		Uri LearnMoreConnectNoContactsURL { get; }

		Uri TreeVaultAssistanceDeleteReplaceAntennaURL { get; }

		Uri TreeVaultAssistanceLostMediaFolderURL { get; }

		Uri TreeVaultAssistanceURL { get; }

		Uri TreeVaultHistoricalWeatherDevURL { get; }

		Uri TreeVaultHistoricalWeatherPentestURL { get; }

		Uri TreeVaultHistoricalWeatherQAURL { get; }

		Uri TreeVaultHistoricalWeatherStageURL { get; }

		Uri TreeVaultHistoricalWeatherURL { get; }

		Uri TreeVaultInitialUploadStartLiveChatURL { get; }

		Uri TreeVaultInviteGuestIntroDevURL { get; }

		Uri TreeVaultInviteGuestIntroProdURL { get; }

		Uri TreeVaultInviteGuestIntroQaURL { get; }

		Uri TreeVaultInviteGuestIntroStageURL { get; }

		Uri TreeVaultLearnMoreAboutSubscription { get; }

		Uri TreeVaultNOKCannotLoginGetAssistance { get; }

		Uri TreeVaultNOKCannotLoginLiveChat { get; }

		Uri TreeVaultTreeSharingStageURL { get; }

		Uri TreeVaultTreeSharingURL { get; }

		Uri TreeVaultUsingConnectURL { get; }
	}
}
