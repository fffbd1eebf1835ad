using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.DB.SQLite;
using FTM.People.Collection;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>The SQL of people-filter items, as the filter dialogs build them, selects the right people.</summary>
	[Collection("Tree file")]
	public class FilterSqlTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		private static int[] Run(DataManager dm, dynamic json)
			=> dm.GetPersonsFromFilterData(new[] { Tuple.Create((string)new SQLGenerator(dm).GenerateSQL(json), 1) }).OrderBy(i => i).ToArray();

		[Fact]
		public void CriteriaSelectTheirPeople()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				// Born before 1850 (a vital fact, its date part).
				dynamic born = new ExpandoObject();
				born.Type = FilterType.ManyPersons_IsFamily;
				born.FactType = (int)FactTypeID.Birth;
				born.FactTypeInfo = FilterFactTypeInfo.Date;
				born.Conditions = FilterCriteria.Filter_Before;
				born.Value = "1850";
				Assert.Equal(new[] { 1, 2, 3 }, Run(dm, born));

				// Any place containing "salem"; a couple's marriage counts for both partners.
				dynamic salem = new ExpandoObject();
				salem.Type = FilterType.AllPlaces;
				salem.Conditions = FilterCriteria.Filter_Contains;
				salem.Value = "salem";
				Assert.Equal(new[] { 3, 5, 6, 7 }, Run(dm, salem));

				// Thomas and his ancestors, with the text kept out of the SQL.
				dynamic ancestors = new ExpandoObject();
				ancestors.Type = FilterType.ManyPerson_Ancestor;
				ancestors.PersonID = "6";
				ancestors.IncludeAllParents = true;
				ancestors.IncludeAllSpouses = false;
				ancestors.AncestorsGenerations = 999;
				ancestors.DescendantsGenerations = 0;
				Assert.Equal(new[] { 1, 2, 3, 5, 6 }, Run(dm, ancestors));
				Assert.DoesNotContain("salem", (string)new SQLGenerator(dm).GenerateSQL(salem).Split('\n')[0]);

				// Vital facts > Name > Contains "smith", as the picker builds it: names are the person's own.
				var byName = new PeopleFilterInOutDialogPresenter { DataService = dm }.BuildFactFilterParams(dm.FactTypes.Get(FactTypeID.Name), FilterPart.Filter_Value, FactTypeInfo.Description, FilterCriteria.Filter_Contains, "smith", null, false, false);
				Assert.Equal(new[] { 1, 3, 4, 6, 7 }, Run(dm, byName.Json));
			}
		}
	}
}
