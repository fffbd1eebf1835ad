namespace FTM.Shared.TreeVault
{
	/// <summary>
	/// What an expiry check does when the subscription is still expired after the refresh.
	/// </summary>
	public enum LastCheckExpirationPolicy
	{
		/// <summary>Returns expired at once.</summary>
		IgnoreCheck,
		/// <summary>Waits five minutes and reads again.</summary>
		CheckIsExpired,
		/// <summary>Reads again in five minutes in the background; returns expired now.</summary>
		CheckSchedule,
		/// <summary>A trial account is shown the expiry wizard.</summary>
		ShowWizard,
		/// <summary>A manual sync: the cached state is used.</summary>
		UseCachedForManualSync
	}
}
