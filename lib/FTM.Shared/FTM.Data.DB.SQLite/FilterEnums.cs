namespace FTM.Data.DB.SQLite
{
	/// <summary>What a people-filter item selects; stored as an int in the item's JSON (Type).</summary>
	public enum FilterType
	{
		/// <summary>One person (PersonID).</summary>
		Person = 0,
		/// <summary>Everyone in the tree.</summary>
		AllPersons = 1,
		/// <summary>A person and their ancestors (PersonID, AncestorsGenerations, IncludeAllParents, IncludeAllSpouses, DescendantsGenerations).</summary>
		ManyPerson_Ancestor = 2,
		/// <summary>A person and their descendants (PersonID).</summary>
		Person_Ancestor_AncestorCriteria_Match = 3,
		/// <summary>A criterion on a vital fact (FactType, FactTypeInfo, Conditions, Value).</summary>
		ManyPersons_IsFamily = 4,
		/// <summary>A criterion on any fact type of the tree.</summary>
		AllFields = 5,
		/// <summary>The "Other" criteria, one a list entry.</summary>
		FactType = 6,
		AllDates = 7,
		AllReasons = 8,
		AllPlaces = 9,
		AllDescriptions = 10,
		AllNotes = 11,
		AllMedia = 12,
		MediaInfo = 13,
		MediaNote = 14,
		SourceInfo = 15,
		SourceNote = 16,
		ManyPersons_SpouseCount = 17,
		ChildRelNature = 18,
		Family_Status = 19,
		UnionRelNature = 20,
		StickyNotes = 21,
		/// <summary>A list of people saved by an older version (ID list).</summary>
		ManyPersonsOldVersion = 22
	}

	/// <summary>Which part of a fact a criterion reads; stored as an int in the item's JSON (FactTypeInfo).</summary>
	public enum FilterFactTypeInfo
	{
		None = 0,
		Date = 1,
		Place = 2,
		Description = 3,
		AnyData = 4
	}

	/// <summary>What the filter-in/out dialog compares its value with.</summary>
	public enum FilterPart
	{
		Filter_Value,
		Filter_Date,
		Filter_Place,
		Both,
		Filter_RelationshipCount,
		Filter_RelationshipChildNature,
		Filter_RelationshipUnionNature,
		Filter_RelationshipStatus,
		Filter_MediaPhoto,
		Filter_MediaAudio,
		Filter_MediaDocument
	}
}
