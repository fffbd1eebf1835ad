using System;

namespace MyFamily.Shared.Interfaces
{
	public enum Sex
	{
		Unknown = 0,
		Male = 1,
		Female = 2
	}

	/// <summary>What a fact type holds; stored as a bit mask in FactType.Info.</summary>
	[Flags]
	public enum FactTypeInfo
	{
		None = 0,
		Date = 1,
		Place = 2,
		Description = 4,
		Union = 8,
		Custom = 16,
		FactHasDate = Date,
		FactHasPlace = Place,
		FactIsARelationship = Union,
		FactTypeInfoMask = Date | Place | Description | Union | Custom
	}

	public enum RelationshipNature
	{
		Unknown = 0,
		Spouse = 1,
		Partner = 2,
		Friend = 3,
		Single = 4,
		Private = 5,
		Other = 6,
		Natural = 10,
		Adopted = 11,
		Step = 12,
		Foster = 13,
		Related = 14,
		Guardian = 15,
		Sealed = 16,
		NotMarried = 7,
		Engaged = 8,
		CivilUnion = 9,
		RelationshipStatusUnknown = 17,
		AdoptionNotInLaw = 18,
		SocialNotInLaw = 19,
		CommonLaw = 20,
		InFoster = 21,
		// Not stored: the relationship manager's filters and targets.
		All = -1,
		NoChange = -2,
		Couple = -3,
		ParentChild = -4,
		/// <summary>RelationshipStatusUnknown with a marriage fact.</summary>
		RelationshipStatusUnknownWithAMarriageFact = -5
	}

	public enum RelationshipStatus
	{
		Unknown = 0,
		Ongoing = 1,
		Divorced = 2,
		Separated = 3,
		Annulled = 4,
		Private = 5,
		Ended = 6,
		NeverBegan = 7,
		Current = 8,
		Former = 9,
		NotApplicable = 10,
		ApproximatedBegin = 11,
		DivorcedLegal = 12,
		Divorcing = 13,
		// Not stored: the relationship manager's filters and targets.
		All = -1,
		NoChange = -2,
		/// <summary>Ongoing, with a death fact of either partner.</summary>
		RelationshipStatusOngoingWithDeathFact = -3,
		/// <summary>Ongoing, with a divorce fact.</summary>
		RelationshipStatusOngoingWithDivorceFact = -4
	}

	public enum NoteType
	{
		None = 0,
		Person = 1,
		Research = 2
	}

	public enum HistoryEntryType
	{
		Other = 0,
		Person = 1,
		Media = 2,
		Citation = 3,
		Source = 4,
		Workarea = 5
	}
}
