/*
 * Saves an ancestors filter rule as JSON, parses it back and runs the SQL generated from it. The
 * person ID, written as a number, still selects Thomas and his ancestors. PersonID also reads back
 * from a JSON string.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.DB.SQLite;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	[Collection("Tree file")]
	public class SavedFilterJsonTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>An ancestors rule saved with the person's ID, as the filter dialog saves it, selects the same people when read back.</summary>
		[Fact]
		public void ASavedFilterKeepsItsPersonID()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				dynamic json = new ExpandoObject();
				// The rule holds a PersonID, not a string, and it serialises as the bare number 6.
				json.PersonID = dm.People.Get(6).ID;
				json.Type = FilterType.ManyPerson_Ancestor;
				json.IncludeAllParents = true;
				json.IncludeAllSpouses = false;
				json.AncestorsGenerations = 999;
				json.DescendantsGenerations = 0;
				string saved = JsonConvert.SerializeObject(json);
				Assert.Contains("\"PersonID\":6", saved);

				// The generator is given the parsed JObject rather than the ExpandoObject the rule
				// was built from.
				string sql = new SQLGenerator(dm).GenerateSQL(JObject.Parse(saved));
				var people = dm.GetPersonsFromFilterData(new[] { Tuple.Create(sql, 1) }).OrderBy(i => i);
				Assert.Equal(new[] { 1, 2, 3, 5, 6 }, people);
				Assert.Equal(new PersonID(6), JsonConvert.DeserializeObject<PersonID>("\"6\""));
			}
		}
	}
}
