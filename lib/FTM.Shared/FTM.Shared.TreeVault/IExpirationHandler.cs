using System;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared.TreeVault
{
	/// <summary>
	/// Checks whether the TreeVault subscription has expired and leads the user to manage it.
	/// </summary>
	public interface IExpirationHandler
	{
		bool IsExpired { get; }

		Task<bool?> CheckTreeVaultIsExpired(LastCheckExpirationPolicy lastCheckExpirationPolicy, CancellationToken cancellationToken = default(CancellationToken), bool processMaintenance = false, bool? userLoginAction = null, Func<string, bool?, bool?, bool?> wizardExpireFunc = null);

		void DisplayMaintenance();

		Task UpdateIsExpired(CancellationToken cancellationToken);
	}
}
