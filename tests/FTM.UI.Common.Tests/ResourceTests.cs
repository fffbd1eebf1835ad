using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void FormatStringFillsItsSlot()
		{
			// As ChangeFactData titles its window.
			Assert.Equal("Change Birth Fact Data", string.Format(GlobalStrings.ChangeFactDataTitleFormat, "Birth"));
		}
	}
}
