namespace MyFamily.Shared.Interfaces
{
	/// <summary>
	/// The fact types the people filter treats apart: the name and sex rows of the tree, and the
	/// counted facts (birth order, numbers of spouses and children), which the tree keeps no rows for.
	/// </summary>
	public enum WellknownFactTypeID
	{
		FactType_PrimaryName = 1,
		FactType_Sex = 2,
		FactType_BirthOrder = -1,
		FactType_NumberOfSpouses = -2,
		FactType_NumberOfChildren = -3
	}

	public partial struct FactTypeID
	{
		/// <summary>The people filter's own birth entry (birth with its alternate facts); the tree keeps no row for it.</summary>
		public static readonly FactTypeID BirthDupH = -4;
	}
}
