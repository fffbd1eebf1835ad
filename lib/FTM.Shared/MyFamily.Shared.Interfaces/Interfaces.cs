using System;
using System.Collections.Generic;
using System.Drawing;

namespace MyFamily.Shared.Interfaces
{
	public interface IIdentifiable<T>
	{
		T ID { get; }
	}

	public interface IRange<T>
	{
		T Start { get; }
		T End { get; }
	}

	public interface IFormattableEx : IFormattable
	{
		string ToString(string format);
	}

	/// <summary>A date as a person would write it: exact, about, before, after, a range or text.</summary>
	public interface IDate : IFormattableEx, IComparable
	{
		int? Year { get; }
		int? Month { get; }
		int? Day { get; }
		DateModifier Modifier { get; }
		/// <summary>Serial day number used to sort; 0 when the date has none.</summary>
		int SortValue { get; }
	}

	public interface IOwned
	{
		object Owner { get; }
	}

	public interface IPersonName : IFormattableEx
	{
		string GivenName { get; }
		string FamilyName { get; }
		string NameSuffix { get; }
		string Text { get; }
	}

	public interface IName
	{
		string Name { get; }
	}

	public interface IPlaceName : IFormattableEx
	{
		int Code { get; set; }
		string Country { get; }
		string Geo1 { get; }
		string Geo2 { get; }
		string Geo4 { get; }
	}

	public interface IPlace : IIdentifiable<PlaceID>
	{
		IPlaceName Name { get; }
		string DisplayName { get; }
		double? Latitude { get; }
		double? Longitude { get; }
	}

	public interface IFactType : IIdentifiable<FactTypeID>
	{
		string Label { get; }
		string Abbreviation { get; }
		FactTypeInfo Info { get; }
	}

	public interface IFact : IIdentifiable<FactID>, IOwned
	{
		IFactType Type { get; }
		IDate Date { get; }
		IPlace Place { get; }
		string Text { get; }
		bool IsPrivate { get; }
		bool IsPreferred { get; }
	}

	public interface IFactCollection : IEnumerable<IFact>
	{
		int Count { get; }
		IFact GetPreferred(FactTypeID type);
		IList<IFact> FindAll(FactTypeID type);
		IList<IFact> GetAll();
		IFact Create(FactData data);
	}

	public interface IFactContainer
	{
		IFactCollection Facts { get; }
	}

	public interface ICitationContainer
	{
		IList<ICitation> Citations { get; }
	}

	public interface IGeneralCitationContainer : ICitationContainer
	{
	}

	public interface INoteContainer
	{
		IList<INote> Notes { get; }
	}

	public interface INoteItemOwner
	{
		object NoteOwner { get; }
	}

	public interface ITaskContainer
	{
		IList<ITask> Tasks { get; }
	}

	public interface IWebLinkContainer
	{
		IList<IWebLink> WebLinks { get; }
	}

	public interface IMediaContainer
	{
		IMediaCollection Media { get; }
	}

	public interface IMediaCollection : IEnumerable<IMedia>
	{
		int Count { get; }
		IMedia Get(MediaID id);
	}

	public interface IPerson : IIdentifiable<PersonID>, IFactContainer, ICitationContainer, INoteContainer, ITaskContainer, IWebLinkContainer
	{
		IPersonName Name { get; }
		Sex Sex { get; }
		IFact Birth { get; }
		IFact Death { get; }
		IFact Marriage { get; }
		bool IsDead { get; }
		IMedia Photo { get; }
		object PreferredMediaFileCrop { get; }
		IList<IRelationship> GetParents();
		IRelationship GetPreferredParents();
		IRelationship GetPreferredRelationship();
		IList<IRelationship> GetRelationships(bool includePrivate);
		string GetAutoReferenceNumber();
		string ToString(string format);
	}

	public interface IChild
	{
		IPerson Person { get; }
		RelationshipNature Nature { get; }
	}

	public interface IRelationship : IIdentifiable<RelationshipID>, IFactContainer
	{
		IPerson Primary { get; }
		IPerson Secondary { get; }
		RelationshipNature Nature { get; }
		RelationshipStatus Status { get; }
		IList<IChild> GetChildren(bool includeAll);
		string GetAutoReferenceNumber();
	}

	public interface IMedia : IIdentifiable<MediaID>
	{
		string Filename { get; }
		string Caption { get; }
		string Description { get; }
		Image Thumbnail { get; }
		Image GetMediaImage();
	}

	public interface IMasterSource : IIdentifiable<SourceID>
	{
		string Title { get; }
		string Author { get; }
		string PublisherName { get; }
		string PublisherLocation { get; }
		string CallNumber { get; }
		string Comment { get; }
	}

	public interface ICitation : IIdentifiable<CitationID>
	{
		IMasterSource MasterSource { get; }
		string CitationText { get; }
		string Location { get; }
		string Footnote { get; }
		string Abbreviation { get; }
		string Info { get; }
	}

	public interface INote : IIdentifiable<NoteID>
	{
		NoteType Type { get; }
		string Text { get; }
	}

	public interface ITask : IIdentifiable<TaskID>, IOwned
	{
		string Text { get; }
		int Priority { get; }
		DateTime CreateDate { get; }
		DateTime? DueDate { get; }
		bool IsComplete { get; }
		string Categories { get; }
	}

	public interface IWebLink : IIdentifiable<WebLinkID>, IOwned
	{
		string Name { get; }
		string URL { get; }
	}

	public interface IRepository : IIdentifiable<RepositoryID>
	{
		string Name { get; }
		string Address { get; }
		string Phone { get; }
		string Email { get; }
	}

	public interface IKinship
	{
		PersonID PersonID { get; }
		string Role { get; }
	}

	public interface IKinshipManager
	{
		IKinship CalculateKinship(PersonID from, PersonID to);
		bool IsAncestor(IKinship kinship);
	}

	public interface IPersonGroupInfo
	{
		long GroupID { get; }
		string PersonName { get; }
		int PersonsCount { get; }
		int? GroupColor { get; }
		PersonID RootPersonID { get; }
		FTM.Data.DB.GroupType Type { get; }
	}

	public interface IColorGroupInfo
	{
		PersonID PersonID { get; }
		int Color { get; }
		IList<IPersonGroupInfo> PersonGroups { get; }
	}
}
