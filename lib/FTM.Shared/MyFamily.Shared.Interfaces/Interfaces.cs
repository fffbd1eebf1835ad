using System;
using System.Collections.Generic;
using System.Linq;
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
		int? Code { get; set; }
		string Country { get; }
		string Geo1 { get; }
		string Geo2 { get; }
		string Geo4 { get; }
	}

	public interface IPlace : IIdentifiable<PlaceID>
	{
		IPlaceName Name { get; set; }
		string DisplayName { get; set; }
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
		string Text { get; set; }
		bool IsPrivate { get; }
		bool IsPreferred { get; }
		/// <summary>The fact as text: "d" its date, "t" its description, "PT" its place and description.</summary>
		string ToString(string format);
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

	public static class CitationListExtensions
	{
		/// <summary>The citation of the list with this ID (a change log entry names its record by number); null when there is none.</summary>
		public static ICitation Get(this IList<ICitation> citations, SourceID id)
			=> citations?.FirstOrDefault(c => (int)c.ID == (int)id);
	}

	public interface INoteContainer
	{
		IList<INote> Notes { get; }
	}

	/// <summary>What a note belongs to.</summary>
	public enum NoteOwner
	{
		Person,
		Fact,
		FactOnRelationship,
		Relationship,
		Media,
		Citation,
		Place
	}

	/// <summary>A note and its owner; only the member that NoteOwner names is set.</summary>
	public interface INoteItemOwner
	{
		NoteOwner NoteOwner { get; }
		IPlace Place { get; }
		IMedia Media { get; }
		ICitation Source { get; }
		IPerson Person { get; }
		IFact Fact { get; }
		IRelationship Relationship { get; }
		INote Note { get; }
		NoteType NoteType { get; }
	}

	public interface ITaskCollection : IEnumerable<ITask>
	{
		int Count { get; }
		ITask Get(TaskID id);
		IList<ITask> GetAll();
		ITask Create(TaskData data);
		/// <summary>Removes the task and gives back its values.</summary>
		TaskData Delete(ITask task);
	}

	public interface ITaskContainer
	{
		ITaskCollection Tasks { get; }
	}

	/// <summary>The tree's categories of one kind (the category editor's CategoryType).</summary>
	public interface ICategoryContainer
	{
		/// <summary>The categories of the kind; adding or removing one stores it.</summary>
		ICollection<string> GetCategories(string categoryType);
	}

	public interface IWebLinkCollection : IEnumerable<IWebLink>
	{
		int Count { get; }
		IList<IWebLink> GetAll();
		IWebLink Create(WebLinkData data);
		/// <summary>Removes the link and gives back its values.</summary>
		WebLinkData Delete(IWebLink link);
	}

	public interface IWebLinkContainer
	{
		IWebLinkCollection WebLinks { get; }
	}

	public interface IMediaContainer
	{
		IMediaCollection Media { get; }
	}

	public interface IMediaCollection : IEnumerable<IMedia>
	{
		int Count { get; }
		/// <summary>The media items, those of the owner's facts included.</summary>
		int CountAll { get; }
		IMedia Get(MediaID id);
	}

	public interface IPerson : IIdentifiable<PersonID>, IFactContainer, ICitationContainer, INoteContainer, ITaskContainer, IWebLinkContainer
	{
		IPersonName Name { get; }
		Sex Sex { get; }
		IFact Birth { get; }
		IFact Death { get; }
		IFact Marriage { get; }
		/// <summary>The other person of the preferred relationship; null when there is none.</summary>
		IPerson Spouse { get; }
		bool IsDead { get; }
		IMedia Photo { get; }
		object PreferredMediaFileCrop { get; }
		IList<IRelationship> GetParents();
		IRelationship GetPreferredParents();
		IRelationship GetPreferredRelationship();
		IList<IRelationship> GetRelationships(bool includePrivate);
		/// <summary>The children of all the person's relationships.</summary>
		IList<IChild> GetChildren();
		/// <summary>The children of one of the person's relationships.</summary>
		IList<IChild> GetChildren(IRelationship relationship);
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
		string Caption { get; set; }
		string Description { get; set; }
		Image Thumbnail { get; }
		Image GetMediaImage();
	}

	public interface IMasterSource : IIdentifiable<SourceID>
	{
		string Title { get; set; }
		string Author { get; set; }
		string PublisherName { get; set; }
		string PublisherLocation { get; set; }
		string CallNumber { get; set; }
		string Comment { get; set; }
	}

	public interface ICitation : IIdentifiable<CitationID>
	{
		IMasterSource MasterSource { get; }
		string CitationText { get; set; }
		string Location { get; set; }
		string Footnote { get; set; }
		string Abbreviation { get; set; }
		MyFamily.Shared.Source.CitationInfoBits Info { get; }
	}

	public interface INote : IIdentifiable<NoteID>
	{
		NoteType Type { get; }
		string Text { get; set; }
	}

	public interface ITask : IIdentifiable<TaskID>, IOwned
	{
		string Text { get; set; }
		int Priority { get; set; }
		DateTime CreateDate { get; }
		DateTime? DueDate { get; set; }
		bool IsComplete { get; set; }
		ICollection<string> Categories { get; }
	}

	public interface IWebLink : IIdentifiable<WebLinkID>, IOwned
	{
		string Name { get; set; }
		string URL { get; set; }
	}

	public interface IRepository : IIdentifiable<RepositoryID>
	{
		string Name { get; set; }
		string Address { get; set; }
		string Phone { get; set; }
		string Email { get; set; }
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
		string PersonName { get; set; }
		int PersonsCount { get; }
		int? GroupColor { get; }
		PersonID RootPersonID { get; }
		FTM.Data.DB.GroupType Type { get; }
	}

	public interface IColorGroupInfo
	{
		long PersonID { get; }
		System.Drawing.Color Color { get; }
		List<IPersonGroupInfo> PersonGroups { get; }
	}
}
