namespace FTM.Data
{
	/// <summary>The name orders of the person lists.</summary>
	public enum FtmPersonSortOrder
	{
		/// <summary>Family name, then given names and suffix ("Smith, John").</summary>
		LastNameFirst,
		/// <summary>As LastNameFirst, over the name as the name options display it (AKA, title, married name).</summary>
		LastNameFirstH,
		/// <summary>Given names, then family name ("John Smith").</summary>
		FirstNameFirst,
		/// <summary>As FirstNameFirst, over the name as the name options display it.</summary>
		FirstNameFirstH
	}

	public enum FtmSortDirection
	{
		Ascending,
		Descending
	}
}
