namespace MyFamily.Shared.Data
{
	/// <summary>The colour of a colour group (a saved list, a person's colour coding): one of eight, or none chosen.</summary>
	public enum SingleColors
	{
		Undefiend = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Fifth = 5,
		Sixth = 6,
		Seventh = 7,
		Eighth = 8,
		Black = 9
	}

	/// <summary>The four-colour sets of ancestor colour coding (one colour a grandparent line), or none chosen.</summary>
	public enum QuadColors
	{
		None = 0,
		Quad1 = 1,
		Quad2 = 2,
		Quad3 = 3,
		Quad4 = 4
	}
}
