/*
 * Builds each address on demand by resolving a fixed relative path against BaseUri, so every
 * property read returns a new Uri object. Changing the base therefore means making a new provider.
 * The shared instance in Current is created on its first read, and it can be replaced by assigning
 * Current, after which every later read through Current uses the new base.
 */
using System;

namespace MyFamily.Shared.LocationConfiguration
{
	/// <summary>
	/// The addresses of the cloud's pages and services. Every address is on this machine: the base
	/// is the loopback address given by $FTM_CLOUD_PAGES, or http://127.0.0.1:4780/.
	/// </summary>
	public class LocationProvider : ILocationSet
	{
		/// <summary>
		/// Backing field for Current, null until the first read or an assignment.
		/// </summary>
		private static LocationProvider _current;

		public LocationProvider(Uri baseUri)
		{
			// The base is kept as given, so a null base makes each address property throw when it
			// is read.
			BaseUri = baseUri;
		}

		public static LocationProvider Current
		{
			// Assigning null to Current makes the next read build a default provider again, and a
			// value in the variable that is not an absolute URI makes this constructor throw
			// UriFormatException.
			get { return _current ?? (_current = new LocationProvider(new Uri(Environment.GetEnvironmentVariable("FTM_CLOUD_PAGES") ?? "http://127.0.0.1:4780/"))); }
			set { _current = value; }
		}

		public Uri BaseUri { get; }

		/// <summary>
		/// Relative resolution keeps the base path only up to its last slash: a base ending in
		/// .../pages/ gives .../pages/cloud-cglookup, while .../pages without the slash gives
		/// .../cloud-cglookup.
		/// </summary>
		public Uri CloudCGLookupURL => new Uri(BaseUri, "cloud-cglookup");

		public Uri DownlodadIE11URL => new Uri(BaseUri, "downlodad-ie11");

		public Uri FenberaOffers => new Uri(BaseUri, "fenbera-offers");

		public Uri GarrivikPrivacyPolicyURL => new Uri(BaseUri, "garrivik-privacy-policy");

		public Uri LearnMoreConnectNoContactsURL => new Uri(BaseUri, "learn-more-connect-no-contacts");

		public Uri TreeVaultAssistanceDeleteReplaceAntennaURL => new Uri(BaseUri, "tree-vault-assistance-delete-replace-antenna");

		public Uri TreeVaultAssistanceLostMediaFolderURL => new Uri(BaseUri, "tree-vault-assistance-lost-media-folder");

		public Uri TreeVaultAssistanceURL => new Uri(BaseUri, "tree-vault-assistance");

		public Uri TreeVaultHistoricalWeatherDevURL => new Uri(BaseUri, "tree-vault-historical-weather-dev");

		public Uri TreeVaultHistoricalWeatherPentestURL => new Uri(BaseUri, "tree-vault-historical-weather-pentest");

		public Uri TreeVaultHistoricalWeatherQAURL => new Uri(BaseUri, "tree-vault-historical-weather-qa");

		public Uri TreeVaultHistoricalWeatherStageURL => new Uri(BaseUri, "tree-vault-historical-weather-stage");

		public Uri TreeVaultHistoricalWeatherURL => new Uri(BaseUri, "tree-vault-historical-weather");

		public Uri TreeVaultInitialUploadStartLiveChatURL => new Uri(BaseUri, "tree-vault-initial-upload-start-live-chat");

		public Uri TreeVaultInviteGuestIntroDevURL => new Uri(BaseUri, "tree-vault-invite-guest-intro-dev");

		public Uri TreeVaultInviteGuestIntroProdURL => new Uri(BaseUri, "tree-vault-invite-guest-intro-prod");

		public Uri TreeVaultInviteGuestIntroQaURL => new Uri(BaseUri, "tree-vault-invite-guest-intro-qa");

		public Uri TreeVaultInviteGuestIntroStageURL => new Uri(BaseUri, "tree-vault-invite-guest-intro-stage");

		public Uri TreeVaultLearnMoreAboutSubscription => new Uri(BaseUri, "tree-vault-learn-more-about-subscription");

		public Uri TreeVaultNOKCannotLoginGetAssistance => new Uri(BaseUri, "tree-vault-nokcannot-login-get-assistance");

		public Uri TreeVaultNOKCannotLoginLiveChat => new Uri(BaseUri, "tree-vault-nokcannot-login-live-chat");

		public Uri TreeVaultTreeSharingStageURL => new Uri(BaseUri, "tree-vault-tree-sharing-stage");

		public Uri TreeVaultTreeSharingURL => new Uri(BaseUri, "tree-vault-tree-sharing");

		public Uri TreeVaultUsingConnectURL => new Uri(BaseUri, "tree-vault-using-connect");
	}
}
