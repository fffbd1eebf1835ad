using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared.TreeVault;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.TreeVault;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class TreeVaultAccountTests
	{
		// TreeVaultLoginVM (F1) holds WPF types (RelayCommand<Window>), which don't load under Mono:
		// its sign-in is followed through the code, not run here.
		private static async Task<(WorkItem, LocalCloudSyncService)> SignedIn()
		{
			var cloud = new LocalCloudSyncService(new LocalCloud(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
			await cloud.SSORegisterAsync("ann@example.org", "Ann", "Lee", "secret123", new System.DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None);
			await cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None);
			var workItem = new WorkItem();
			workItem.Services.Add<ICloudSyncService>(cloud);
			return (workItem, cloud);
		}

		[Fact]
		public async Task ExpiredProfileIsReportedAndLeadsToSubscription()
		{
			var (workItem, cloud) = await SignedIn();
			int manage = 0;
			workItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => manage++;
			var handler = new ExpirationHandler(workItem);

			Assert.True(handler.IsExpired);
			Assert.True(await handler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(1, manage);

			cloud.SetPaidPlanForTest(true);
			Assert.False(await handler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(1, manage);
		}

		[Fact]
		public async Task ExpiryCheckWithoutSignInGivesNoAnswer()
		{
			var (workItem, cloud) = await SignedIn();
			await cloud.SSOLogoutAsync();
			int manage = 0;
			workItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => manage++;

			Assert.Null(await new ExpirationHandler(workItem).CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(0, manage);
		}

		[Fact]
		public void PhoneContactIsShownInGroups()
		{
			Assert.Equal("1 555 010 00 01", new AccountContact("1", "5550100001", false).Name);
		}
	}
}
