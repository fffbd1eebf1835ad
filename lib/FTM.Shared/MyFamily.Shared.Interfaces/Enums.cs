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
		CommonLaw = 7,
		CivilUnion = 8,
		Natural = 10,
		Adopted = 11,
		Step = 12,
		Foster = 13,
		Related = 14,
		Guardian = 15,
		Sealed = 16,
		InFoster = 17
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
		DivorcedLegal = 11,
		Divorcing = 12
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
