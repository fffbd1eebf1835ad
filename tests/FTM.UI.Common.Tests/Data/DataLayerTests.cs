/*
 * Opens trees through DataManager and checks what its callers read. That covers the sample family
 * with its facts, citations and place coordinates, a person written to a new tree and read back
 * after reopening, people picked by filter SQL, date parsing and ages, and undo of a logged
 * creation. Each test makes a fresh tree in its own temp file. Across these tests the sample's
 * people are John (1), Mary (2), William (3), Ellen (4), Anne (5), Thomas (6) and Margaret (7).
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>The tree database through the data service, as the host opens it.</summary>
	[Collection("Tree file")]
	public class DataLayerTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void SampleTreeReadsAFamily()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IPerson john = dm.People.Get(dm.HomePerson);
				Assert.Equal("John Smith", john.Name.ToString());
				IRelationship union = john.GetPreferredRelationship();
				Assert.Equal("Mary", union.Secondary.Name.GivenName);
				// GetChildren(true) lists the couple's children in the order William, then Ellen.
				Assert.Equal(new[] { "William", "Ellen" }, union.GetChildren(true).Select(c => c.Person.Name.GivenName));
				Assert.Equal(1845, union.Facts.GetPreferred(FactTypeID.Marriage).Date.Year);
				Assert.Equal("Cork, Ireland", john.Birth.Place.DisplayName);
			}
		}

		/// <summary>What the fact list, the mini-navigator's children menu and the weather view (radians) read.</summary>
		[Fact]
		public void FactsCountTheirCitationsCouplesAreNamedAndPlacesGiveRadians()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IRelationship union = dm.People.Get(dm.HomePerson).GetPreferredRelationship();
				IFact marriage = union.Facts.GetPreferred(FactTypeID.Marriage);
				// The marriage is cast to its citation and note containers; it carries one
				// citation and no notes.
				Assert.Equal(new[] { 1, 0 }, new[] { ((ICitationContainer)marriage).Citations.Count, ((INoteContainer)marriage).Notes.Count });
				Assert.Equal("John Smith and Mary Walsh", union.ToString());
				IPlace cork = dm.People.Get(dm.HomePerson).Birth.Place;
				// Coordinates are stored in radians: multiplying by 180/π and rounding to six
				// places gives Cork at 51.9 and -8.47 degrees.
				Assert.Equal(new[] { 51.9, -8.47 }, new[] { cork.Latitude.Value, cork.Longitude.Value }.Select(r => Math.Round(r * 180 / Math.PI, 6)));
				// The place authority's own entry for the same name has the same latitude as the
				// tree's place.
				Assert.True(new PlaceAuthority().TryParsePlace("Cork, Ireland", out IPlace catalogued) && catalogued.Latitude == cork.Latitude);
			}
		}

		[Fact]
		public void NewPersonAndFactSurviveReopening()
		{
			string path = NewPath();
			PersonID id;
			// A path with no file yet gives an empty tree, hence zero people.
			using (var dm = new DataManager(path))
			{
				Assert.Equal(0, dm.People.Count);
				IPerson p = dm.People.Create(new PersonData { Name = new PersonName("Rose", "Doyle", ""), Sex = Sex.Female });
				p.Facts.Create(new FactData { Type = FactTypeID.Birth, Date = "abt 1901", Place = "Boston, Suffolk, Massachusetts, USA" });
				id = p.ID;
			}
			// The first manager has been disposed, so this one reads the file as it was written.
			using (var dm = new DataManager(path))
			{
				IPerson p = dm.People.Get(id);
				Assert.Equal("Doyle", p.Name.FamilyName);
				Assert.Equal(Sex.Female, p.Sex);
				// The date comes back as "Abt 1901", so it is parsed and formatted again rather
				// than kept as typed.
				Assert.Equal("Abt 1901", p.Birth.Date.ToString());
				Assert.Equal(3, p.Birth.Place.Name.Code);
			}
		}

		[Fact]
		public void DynamicFilterSqlIncludesAndExcludes()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				// Each tuple pairs a query with a flag; whatever the query returns in its ID
				// column is taken as a person ID.
				Assert.Equal(new[] { 5 }, dm.GetPersonsFromFilterData(new[] { Tuple.Create("SELECT 5 AS ID", 1) }));
				var smithsNotBornInSalem = dm.GetPersonsFromFilterData(new[]
				{
					Tuple.Create("SELECT ID FROM Person WHERE FamilyName = 'Smith'", 1),
					Tuple.Create("SELECT PersonID AS ID FROM Fact WHERE FactTypeID = 3 AND PlaceID = 2", 0)
				});
				// The query flagged 0 takes its people out of those from the query flagged 1, so
				// Smiths 6 and 7 drop out.
				Assert.Equal(new[] { 1, 3, 4 }, smithsNotBornInSalem);
				// The sample's saved list 1 holds the same three people.
				Assert.Equal(new long[] { 1, 3, 4 }, dm.GetDynamicFilterPersons(1));
			}
		}

		[Fact]
		public void DatesParseAndAgeCounts()
		{
			var auth = new DateAuthority();
			var single = (SDNDate)auth.ParseDate("12 Mar 1850");
			Assert.Equal(new int?[] { 1850, 3, 12 }, new[] { single.Year, single.Month, single.Day });
			Assert.Equal(DateModifier.About, auth.ParseDate("Abt 1850").Modifier);
			Assert.Equal(1860, ((IRange<IDate>)auth.ParseDate("Bet 1850-1860")).End.Year);
			// A dual year such as 1850/51 throws, but only as a warning, and the exception still
			// carries the second year.
			var dual = Assert.Throws<DateParseException>(() => auth.ParseDate("1850/51"));
			Assert.Equal(DateParseError.SeverityLevel.Warning, dual.Error.Severity);
			Assert.Equal(1851, dual.SecondDate.Year);
			Assert.Equal(DateParseError.SeverityLevel.Error, Assert.Throws<DateParseException>(() => auth.ParseDate("next Tuesday")).Error.Severity);

			var age = new Age(single, (SDNDate)auth.ParseDate("1 Feb 1900"));
			// From 12 March 1850, adding 49 years reaches March 1899, adding 10 months reaches 12
			// January 1900, and 20 more days reach 1 February.
			Assert.Equal(new[] { 49, 10, 20 }, new[] { age.Years, age.Months, age.Days });
			// The day of week of the date's serial day number indexes WeekDays; the date falls on
			// a Tuesday.
			Assert.Equal("Tuesday", SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(single.DayNumber)]);
		}

		[Fact]
		public void CommandInChangeLogIsUndone()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				int before = dm.People.Count;
				dm.People.Create(new PersonData { Name = new PersonName("Peter", "Smith", "") });
				var entry = dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands().First();
				Assert.Contains("Peter", entry.Description);
				dm.NextDB.DbChangeLogManager.GetUnrollCommand(entry.Id.Value).Execute();
				Assert.Equal(before, dm.People.Count);
				// The count drops to zero, so the sample starts with an empty change log and the
				// creation was its only entry.
				Assert.Equal(0, dm.NextDB.DbChangeLogManager.MacroCommandCount);
			}
		}
	}
}
