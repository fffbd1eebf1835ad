using System.Linq;
using FTM.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class ChangeFactRulesTests
	{
		[Fact]
		public void PlaceAndDescriptionMoveOrSwapAndOnlyChangedFactsAreCounted()
		{
			using (var tree = DataManager.CreateSample(System.IO.Path.GetTempFileName() + ".ftm"))
			{
				IFact occupation = tree.People.Get(3).Facts.FindAll(FactTypeID.Occupation).Single();
				IFact birth = tree.People.Get(3).Birth;
				// Salem / Carpenter swap; the birth has a place and no description.
				Assert.Equal(2, tree.ChangeFacts(new[] { occupation, birth }, null, ChangeFactMoveDataAction.SwapPlaceAndDescription, ChangeFactPrivateAction.None));
				Assert.Equal("Carpenter", occupation.Place.DisplayName);
				Assert.StartsWith("Salem", occupation.Text);
				Assert.Null(birth.Place);
				Assert.StartsWith("Boston", birth.Text);
				// Moving a description to the place: the birth's text becomes its place again.
				Assert.Equal(1, tree.ChangeFacts(new[] { birth }, null, ChangeFactMoveDataAction.MoveDescriptionToPlace, ChangeFactPrivateAction.None));
				Assert.StartsWith("Boston", birth.Place.DisplayName);
				Assert.Equal("", birth.Text ?? "");
				// Not private already: nothing to change. A new type changes it.
				Assert.Equal(0, tree.ChangeFacts(new[] { birth }, null, ChangeFactMoveDataAction.None, ChangeFactPrivateAction.SetNotPrivate));
				Assert.Equal(1, tree.ChangeFacts(new[] { birth }, tree.FactTypes.Get(FactTypeID.Baptism), ChangeFactMoveDataAction.None, ChangeFactPrivateAction.None));
				Assert.Equal(FactTypeID.Baptism, birth.Type.ID);
			}
		}
	}
}
