using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>
	/// A person and the family shown around them: the couple they are a partner of (Union), the child of
	/// that couple shown, and the couple they are a child of (Parents; Primary the father, Secondary the mother).
	/// </summary>
	public class FamilyInfo : ICloneable
	{
		/// <summary>A side of the parents.</summary>
		public enum Branch
		{
			Father,
			Mother
		}

		public IPerson FocusPerson { get; set; }
		public IRelationship Union { get; set; }
		public IPerson Child { get; set; }
		public IRelationship Parents { get; set; }

		public object Clone() => MemberwiseClone();

		/// <summary>The family one generation up: the father or mother becomes the focus person, the parents their union and the focus person its child.</summary>
		public FamilyInfo ShiftLeft(Branch branch)
		{
			IPerson parent = branch == Branch.Father ? Parents?.Primary : Parents?.Secondary;
			return new FamilyInfo { FocusPerson = parent, Union = Parents, Child = FocusPerson, Parents = parent?.GetPreferredParents() };
		}

		/// <summary>The same union seen from the focus person's partner in it.</summary>
		public FamilyInfo SwapSpouse()
		{
			IPerson spouse = Union == null ? null : FocusPerson != null && FocusPerson.Equals(Union.Primary) ? Union.Secondary : Union.Primary;
			return new FamilyInfo { FocusPerson = spouse, Union = Union, Child = Child, Parents = spouse?.GetPreferredParents() };
		}

		/// <summary>The focus person's parents that are known.</summary>
		public IEnumerable<IPerson> ParentsPersons()
		{
			var persons = new List<IPerson>();
			if (Parents?.Primary != null)
				persons.Add(Parents.Primary);
			if (Parents?.Secondary != null)
				persons.Add(Parents.Secondary);
			return persons;
		}

		/// <summary>
		/// The family name a new relative in the role most likely has: a child takes the father's (the union's
		/// primary partner, else a male focus person's), a father the focus person's;
		/// a mother or a spouse gets none.
		/// </summary>
		public string SuggestSurname(string role)
		{
			if (FocusPerson == null || string.IsNullOrEmpty(role))
				return "";
			if (KinshipRole.Match(role, "C"))
			{
				IPerson father = Union?.Primary ?? (FocusPerson.Sex != Sex.Female ? FocusPerson : null);
				return father?.Name?.FamilyName ?? "";
			}
			if (role == "F")
				return FocusPerson.Name?.FamilyName ?? "";
			return "";
		}
	}
}
