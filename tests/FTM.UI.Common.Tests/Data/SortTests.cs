/*
 * Asks the person manager for lists sorted by family name or by given name, and the place manager
 * for places sorted by name. It then searches a person list by name and narrows it to a filtered
 * set. The manager reports the last order it was asked for.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Data.Sort;
using MyFamily.Shared;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>The sorted person and place lists that the people filter, media link and find place dialogs read.</summary>
	[Collection("Tree file")]
	public class SortTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public async Task PeopleSortByFamilyThenGivenNameAndAreFoundByName()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				var manager = (FtmPersonManager)dm.People;
				IFtmPersonSortedList list = await manager.GetSortedBySortOrder(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending, PersonFormatInfo.Default);
				// Carter Anne; Smith Ellen, John, Margaret, Thomas, William; Walsh Mary.
				Assert.Equal(new[] { 5, 4, 1, 7, 6, 3, 2 }, list.GetOrderedIDs());
				Assert.Equal(FtmPersonSortOrder.LastNameFirst, manager.GetCurrentSortedOrder().Item1);

				// Matching ignores case; index 1 is Ellen, the first Smith after Anne Carter.
				Assert.Equal(1, list.FindFirstIndexAmongName("smith", true));
				// The start index itself is searched, so Thomas at 4 is found.
				Assert.Equal(4, list.FindNextIndexAmongName("Smith", 4, true));
				// From Mary Walsh at 6 onward there is no Smith.
				Assert.Equal(-1, list.FindNextIndexAmongName("Smith", 6, true));
				Assert.Equal(5, list.FindPrevIndexAmongName("Smith", 6, true));
				// No Smith is called Mary, so the full name finds nothing.
				Assert.Equal(-1, list.FindFirstIndexAmongName("Smith, Mary", true));

				await list.SetFilteredIds(new[] { 2, 5, 6 });
				// The filtered IDs keep the list's sort order, not the order given, and the
				// indexer reads from them: index 2 is Mary Walsh.
				Assert.Equal(new[] { 5, 6, 2 }, list.GetFilteredIds());
				Assert.Equal("Walsh", list[2].Name.FamilyName);

				var given = await manager.GetSortedBySortOrder(FtmPersonSortOrder.FirstNameFirst, FtmSortDirection.Descending, PersonFormatInfo.Default);
				// Descending by given name gives William, Thomas, Mary, Margaret, John, Ellen,
				// Anne.
				Assert.Equal(new[] { 3, 6, 2, 7, 1, 4, 5 }, given.GetOrderedIDs());
			}
		}

		[Fact]
		public async Task PlacesSortByName()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				var places = await ((IDbManagersProvider)dm.NextDB).DbPlaceManager.GetSortedByName(ascending: true);
				Assert.Equal(new[] { 1, 3, 2 }, places.GetOrderedIDs());
			}
		}
	}
}
