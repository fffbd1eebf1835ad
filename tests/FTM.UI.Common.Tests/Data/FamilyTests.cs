/*
 * Builds the family around William (person 3) as the mini-navigator does, moves its focus to the
 * spouse and to the mother, and attaches a new child to William's union. It then checks kinship
 * roles between sample people. A role is written as one letter per step, and only chains of parent
 * steps count as ancestors.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.BusinessRules;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>The family around a person, as the mini-navigator shows and extends it.</summary>
	[Collection("Tree file")]
	public class FamilyTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void FamilyOfAFocusPersonGivesParentsSpouseAndChildren()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IPerson william = dm.People.Get(3);
				// FamilyInfo is filled by hand from the focus person's preferred union and
				// preferred parents, and the later calls read these.
				var family = new FamilyInfo { FocusPerson = william, Union = william.GetPreferredRelationship(), Parents = william.GetPreferredParents() };
				Assert.Equal(new[] { "John", "Mary" }, family.ParentsPersons().Select(p => p.Name.GivenName));
				// SwapSpouse gives a FamilyInfo focused on the union's other partner.
				Assert.Equal("Anne", family.SwapSpouse().FocusPerson.Name.GivenName);
				Assert.Equal(new[] { "Thomas", "Margaret" }, family.Union.GetChildren(true).Select(c => c.Person.Name.GivenName));
				// Shifting to the mother makes her the focus and makes the old focus her child.
				FamilyInfo up = family.ShiftLeft(FamilyInfo.Branch.Mother);
				Assert.Equal("Mary", up.FocusPerson.Name.GivenName);
				Assert.Equal(william, up.Child);
				Assert.Equal("Smith", family.SuggestSurname("C"));

				IPerson baby = dm.People.Create(new PersonData { Name = new PersonName("Rose", "Smith", ""), Sex = Sex.Female });
				// The child goes into the family's union, so William's preferred union now lists
				// Rose, and the returned family has her as its child.
				FamilyInfo after = Relationships.AttachChild(family, baby, dm);
				Assert.Contains("Rose", dm.People.Get(3).GetPreferredRelationship().GetChildren(true).Select(c => c.Person.Name.GivenName));
				Assert.Equal(baby, after.Child);
			}
		}

		[Fact]
		public void KinshipIsTheChainOfStepsAndAncestorsAreParentStepsOnly()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IKinship grandfather = dm.CalculateKinship(6, 1);
				Assert.Equal("FF", grandfather.Role);
				Assert.Equal("father's father", grandfather.ToString());
				Assert.True(dm.Kinship.IsAncestor(grandfather));
				Assert.Equal("SS", dm.CalculateKinship(1, 6).Role);
				Assert.False(dm.Kinship.IsAncestor(dm.CalculateKinship(1, 6)));
				Assert.Equal("M", dm.CalculateKinship(6, 5).Role);
				Assert.Equal("SW", dm.CalculateKinship(2, 5).Role);
				Assert.Equal("I", dm.CalculateKinship(3, 3).Role);
			}
		}
	}
}
