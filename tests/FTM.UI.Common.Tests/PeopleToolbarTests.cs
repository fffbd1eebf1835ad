/*
 * Checks the people toolbar presenter's ancestor colour coding against what the tree stores. With
 * person 6 selected, one colour is applied and read back twice: through the presenter's six colour
 * lists and through the tree's colour groups. Four-colour sets are then applied and removed, and
 * finally all colours are cleared.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FTM.Data;
using FTM.Data.DB;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class PeopleToolbarTests
	{
		/// <summary>The toolbar's colour coding of the selected person's ancestors (one colour, four lines), as a pick in its popup runs it.</summary>
		[Fact]
		public void ColoursTheSelectedPersonsAncestors()
		{
			using (PeopleHost people = new PeopleHost())
			{
				PeopleButtonPanelPresenter presenter = people.Host.People.WorkItem.Items.AddNew<PeopleButtonPanelPresenter>();
				people.Select(6);
				Color red = SingleColors.First.GetSingleColorValue();
				using (presenter.GetBatchContext())
					presenter.SetAllAncestors1Color(red, false);

				// One list per out argument of GetSelectedPersonColors; the one-colour pick should
				// land only in the second list.
				List<Color?>[] colors = Enumerable.Range(0, 6).Select(i => new List<Color?>()).ToArray();
				presenter.GetSelectedPersonColors(colors[0], colors[1], colors[2], colors[3], colors[4], colors[5]);
				Assert.Equal(new Color?[] { red }, colors[1]);
				Assert.Empty(colors[0]);
				DataManager tree = (DataManager)people.Host.RootWorkItem.Services.Get<IDataService>();
				// Group colours are compared as ARGB integers, and the members of every matching
				// group are merged, so 6 and its ancestors appear.
				IEnumerable<long> coloured = tree.GetDynamicFilters().Where(g => g.Type == GroupType.Color && g.GroupColor == red.ToArgb())
					.SelectMany(g => tree.GetDynamicFilterPersons((int)g.GroupID));
				Assert.Equal(new long[] { 1, 2, 3, 5, 6 }, coloured.OrderBy(p => p));

				// Four colours colour the four grandparent lines; a set with a colour missing takes them off.
				List<Color?> quad = QuadColors.Quad2.GetQuadColorValue().Value.ToEnumerable().Cast<Color?>().ToList();
				presenter.SetAllAncestors4Color(quad, false);
				Assert.Equal(QuadColors.Quad2, FTM.Shared.Controls.ColorCodingUtil.GetQuadColorValue(tree.DynamicFilter.GetFourColorsForPerson(6, false)));
				// A set with a null entry removes the four-colour coding instead of storing a
				// partial set.
				presenter.SetAllAncestors4Color(new List<Color?> { red, null, red, red }, false);
				Assert.Null(tree.DynamicFilter.GetFourColorsForPerson(6, false));

				presenter.ClearColors();
				Assert.False(presenter.IsAnyColorGroup());
			}
		}
	}
}
