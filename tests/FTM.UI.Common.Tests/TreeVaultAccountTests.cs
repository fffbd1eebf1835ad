using FTM.UI.Common.AccountOptions.ViewModel;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class TreeVaultAccountTests
	{
		// TreeVaultLoginVM (F1) holds WPF types (RelayCommand<Window>), which don't load under Mono:
		// its sign-in is followed through the code, not run here.
		[Fact]
		public void PhoneContactIsShownInGroups()
		{
			Assert.Equal("1 555 010 00 01", new AccountContact("1", "5550100001", false).Name);
		}
	}
}
