using System;

namespace FTM.Data.DB
{
	/// <summary>The tables a filter item reads; a change to one of them makes the saved list stale.</summary>
	[Flags]
	public enum TableIDMask : long
	{
		None = 0,
		Person = 1,
		Fact = 2,
		Relationship = 4,
		ChildRelationship = 8,
		Place = 16,
		Media = 32,
		Note = 64,
		Citation = 128,
		Task = 256
	}

	public enum DynamicFilterType
	{
		Individual = 0,
		System = 1
	}

	/// <summary>What a saved group is: a list of the user's (Filter), or one made for another job.</summary>
	public enum GroupType
	{
		Undefined = 0,
		Filter = 1,
		/// <summary>A colour coding group: the people of a rule (a person, ancestors, descendants) shown in its colour.</summary>
		Color = 2
	}
}
