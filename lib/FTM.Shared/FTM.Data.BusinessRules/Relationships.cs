using System.Collections.Generic;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.BusinessRules
{
	/// <summary>Attaching a person to a family as a parent, spouse or child; the row changes join the open command.</summary>
	public static class Relationships
	{
		/// <summary>
		/// Makes the person the father ("F") or mother ("M") of the focus person: into the free place of the
		/// family's parents, or, when it has none, as the one parent of a new couple the focus person is a child of.
		/// </summary>
		public static FamilyInfo AttachParent(FamilyInfo family, string role, IPerson person, IDataService dataService)
		{
			var dm = (DataManager)dataService;
			bool father = KinshipRole.GetSex(role) != Sex.Female;
			IRelationship parents = family.Parents;
			dm.RunCommand("Attach parent", () =>
			{
				if (parents != null && (father ? parents.Primary : parents.Secondary) == null)
					dm.Db.Update("Relationship", (int)parents.ID, new Dictionary<string, object> { [father ? "Person1ID" : "Person2ID"] = (int)person.ID });
				else
				{
					parents = dm.Relationships.Create(father ? person.ID : PersonID.None, father ? PersonID.None : person.ID, RelationshipNature.Spouse);
					((RelationshipManager)dm.Relationships).AddChild(parents.ID, family.FocusPerson.ID);
				}
			}, CommandOwner.Person, (int)family.FocusPerson.ID, CommandOperationType.Add);
			return new FamilyInfo { FocusPerson = family.FocusPerson, Union = family.Union, Child = family.Child, Parents = dm.Relationships.Get(parents.ID) };
		}

		/// <summary>A new couple of the focus person and the person; the husband is the primary partner.</summary>
		public static FamilyInfo AttachSpouse(FamilyInfo family, IPerson person, string role, IDataService dataService)
		{
			var dm = (DataManager)dataService;
			Sex spouseSex = KinshipRole.GetSex(role);
			if (spouseSex == Sex.Unknown)
				spouseSex = SexExtensions.Reverse(family.FocusPerson.Sex);
			IRelationship union = spouseSex == Sex.Male
				? dm.Relationships.Create(person.ID, family.FocusPerson.ID, RelationshipNature.Spouse)
				: dm.Relationships.Create(family.FocusPerson.ID, person.ID, RelationshipNature.Spouse);
			return new FamilyInfo { FocusPerson = family.FocusPerson, Union = union, Child = null, Parents = family.Parents };
		}

		/// <summary>Adds the person as a child of the family's union; a focus person with no union gets one of their own.</summary>
		public static FamilyInfo AttachChild(FamilyInfo family, IPerson person, IDataService dataService)
		{
			var dm = (DataManager)dataService;
			IRelationship union = family.Union;
			dm.RunCommand("Attach child", () =>
			{
				if (union == null)
					union = family.FocusPerson.Sex == Sex.Female
						? dm.Relationships.Create(PersonID.None, family.FocusPerson.ID, RelationshipNature.Spouse)
						: dm.Relationships.Create(family.FocusPerson.ID, PersonID.None, RelationshipNature.Spouse);
				((RelationshipManager)dm.Relationships).AddChild(union.ID, person.ID);
			}, CommandOwner.Person, (int)family.FocusPerson.ID, CommandOperationType.Add);
			return new FamilyInfo { FocusPerson = family.FocusPerson, Union = union, Child = person, Parents = family.Parents };
		}
	}
}
