/*
 * Wraps each kind of tree-file row key in its own struct over one int, so a PersonID cannot stand
 * in for a PlaceID except by going through int. Every struct has the same members: None and the
 * default value both hold 0, IsValid asks for a positive number, and equality, hash and order use
 * the number alone. An int converts in implicitly, and a long comes out only explicitly. Only
 * PersonID also converts to int implicitly, and only PersonID goes through PersonIDJsonConverter,
 * which writes the number and reads either a number or numeric text.
 */
using System;

namespace MyFamily.Shared.Interfaces
{
	/// <summary>The key of a row of the tree file; 0 is no row. Callers use it as an int; JSON holds it as a number.</summary>
	[Serializable]
	[Newtonsoft.Json.JsonConverter(typeof(PersonIDJsonConverter))]
	public partial struct PersonID : IEquatable<PersonID>, IComparable<PersonID>
	{
		/// <summary>
		/// None equals default(PersonID), because the struct's only field is an int that starts at
		/// 0. A PersonID field that is never assigned, or new PersonID(), compares equal to None.
		/// </summary>
		public static readonly PersonID None = new PersonID(0);
		private readonly int _value;

		public PersonID(int value) { _value = value; }

		/// <summary>
		/// Negative numbers fail too: new PersonID(-3) is not equal to None, yet IsValid is false.
		/// To test for a real row, use IsValid rather than != None.
		/// </summary>
		public bool IsValid => _value > 0;

		public static implicit operator PersonID(int value) => new PersonID(value);
		/// <summary>
		/// With conversions both ways, a PersonID flows into any int parameter or int arithmetic;
		/// for example, id + 1 yields an int, not a PersonID.
		/// </summary>
		public static implicit operator int(PersonID id) => id._value;
		public static explicit operator long(PersonID id) => id._value;
		public static bool operator ==(PersonID a, PersonID b) => a._value == b._value;
		public static bool operator !=(PersonID a, PersonID b) => a._value != b._value;

		public bool Equals(PersonID other) => _value == other._value;
		public override bool Equals(object obj) => obj is PersonID other && Equals(other);
		/// <summary>
		/// The hash is the number itself, so equal keys hash equal, as Equals requires.
		/// </summary>
		public override int GetHashCode() => _value;
		/// <summary>
		/// Orders by the number: sorted keys come out ascending, with negative numbers before None
		/// (0) and real rows after it.
		/// </summary>
		public int CompareTo(PersonID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct FactTypeID : IEquatable<FactTypeID>, IComparable<FactTypeID>
	{
		/// <summary>
		/// FactTypeID is partial. The named fact types, Name = 1 through Nickname = 22, live in its
		/// other part and are built through the implicit conversion from int.
		/// </summary>
		public static readonly FactTypeID None = new FactTypeID(0);
		private readonly int _value;

		public FactTypeID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator FactTypeID(int value) => new FactTypeID(value);
		/// <summary>
		/// Getting the number back needs an explicit (int) cast, as CitationListExtensions.Get does
		/// for its CitationID and SourceID.
		/// </summary>
		public static explicit operator int(FactTypeID id) => id._value;
		public static explicit operator long(FactTypeID id) => id._value;
		/// <summary>
		/// Equality sees only the number. PersonAutoRIN and AutoRINUnion are both built from 18, so
		/// ==, Equals and a dictionary cannot tell them apart.
		/// </summary>
		public static bool operator ==(FactTypeID a, FactTypeID b) => a._value == b._value;
		public static bool operator !=(FactTypeID a, FactTypeID b) => a._value != b._value;

		public bool Equals(FactTypeID other) => _value == other._value;
		public override bool Equals(object obj) => obj is FactTypeID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(FactTypeID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct PlaceID : IEquatable<PlaceID>, IComparable<PlaceID>
	{
		public static readonly PlaceID None = new PlaceID(0);
		private readonly int _value;

		/// <summary>
		/// Any int is accepted, 0 and negatives included; nothing here checks that a row with this
		/// key exists.
		/// </summary>
		public PlaceID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator PlaceID(int value) => new PlaceID(value);
		public static explicit operator int(PlaceID id) => id._value;
		public static explicit operator long(PlaceID id) => id._value;
		public static bool operator ==(PlaceID a, PlaceID b) => a._value == b._value;
		public static bool operator !=(PlaceID a, PlaceID b) => a._value != b._value;

		public bool Equals(PlaceID other) => _value == other._value;
		public override bool Equals(object obj) => obj is PlaceID other && Equals(other);
		public override int GetHashCode() => _value;
		/// <summary>
		/// CompareTo returns int.CompareTo's sign: PlaceID(2) against PlaceID(9) gives a negative
		/// number, so 2 sorts first.
		/// </summary>
		public int CompareTo(PlaceID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct MediaID : IEquatable<MediaID>, IComparable<MediaID>
	{
		public static readonly MediaID None = new MediaID(0);
		private readonly int _value;

		public MediaID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		/// <summary>
		/// The implicit conversion lets IMediaCollection.Get take a plain int; for example, Get(12)
		/// builds MediaID 12 on the way in.
		/// </summary>
		public static implicit operator MediaID(int value) => new MediaID(value);
		public static explicit operator int(MediaID id) => id._value;
		public static explicit operator long(MediaID id) => id._value;
		public static bool operator ==(MediaID a, MediaID b) => a._value == b._value;
		public static bool operator !=(MediaID a, MediaID b) => a._value != b._value;

		public bool Equals(MediaID other) => _value == other._value;
		public override bool Equals(object obj) => obj is MediaID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(MediaID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct SourceID : IEquatable<SourceID>, IComparable<SourceID>
	{
		public static readonly SourceID None = new SourceID(0);
		private readonly int _value;

		public SourceID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator SourceID(int value) => new SourceID(value);
		/// <summary>
		/// SourceID and CitationID are separate types, yet CitationListExtensions.Get compares them
		/// by casting both to int. A SourceID of 5 therefore finds the citation whose CitationID is
		/// 5.
		/// </summary>
		public static explicit operator int(SourceID id) => id._value;
		public static explicit operator long(SourceID id) => id._value;
		public static bool operator ==(SourceID a, SourceID b) => a._value == b._value;
		public static bool operator !=(SourceID a, SourceID b) => a._value != b._value;

		public bool Equals(SourceID other) => _value == other._value;
		public override bool Equals(object obj) => obj is SourceID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(SourceID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct RepositoryID : IEquatable<RepositoryID>, IComparable<RepositoryID>
	{
		public static readonly RepositoryID None = new RepositoryID(0);
		private readonly int _value;

		/// <summary>
		/// The constructor and the implicit conversion from int do the same thing: new
		/// RepositoryID(4) and a plain 4 assigned to a RepositoryID give equal values.
		/// </summary>
		public RepositoryID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator RepositoryID(int value) => new RepositoryID(value);
		public static explicit operator int(RepositoryID id) => id._value;
		public static explicit operator long(RepositoryID id) => id._value;
		public static bool operator ==(RepositoryID a, RepositoryID b) => a._value == b._value;
		public static bool operator !=(RepositoryID a, RepositoryID b) => a._value != b._value;

		public bool Equals(RepositoryID other) => _value == other._value;
		public override bool Equals(object obj) => obj is RepositoryID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(RepositoryID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct RelationshipID : IEquatable<RelationshipID>, IComparable<RelationshipID>
	{
		public static readonly RelationshipID None = new RelationshipID(0);
		private readonly int _value;

		public RelationshipID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator RelationshipID(int value) => new RelationshipID(value);
		public static explicit operator int(RelationshipID id) => id._value;
		/// <summary>
		/// The long conversion is explicit even though widening cannot lose data, so a
		/// RelationshipID never turns into a long unnoticed in arithmetic or overload choice.
		/// </summary>
		public static explicit operator long(RelationshipID id) => id._value;
		public static bool operator ==(RelationshipID a, RelationshipID b) => a._value == b._value;
		public static bool operator !=(RelationshipID a, RelationshipID b) => a._value != b._value;

		public bool Equals(RelationshipID other) => _value == other._value;
		public override bool Equals(object obj) => obj is RelationshipID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(RelationshipID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct TaskID : IEquatable<TaskID>, IComparable<TaskID>
	{
		/// <summary>
		/// TaskData, a class, leaves its ID at this value until it is set, because default(TaskID)
		/// holds 0 just as None does.
		/// </summary>
		public static readonly TaskID None = new TaskID(0);
		private readonly int _value;

		public TaskID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator TaskID(int value) => new TaskID(value);
		public static explicit operator int(TaskID id) => id._value;
		public static explicit operator long(TaskID id) => id._value;
		public static bool operator ==(TaskID a, TaskID b) => a._value == b._value;
		public static bool operator !=(TaskID a, TaskID b) => a._value != b._value;

		public bool Equals(TaskID other) => _value == other._value;
		public override bool Equals(object obj) => obj is TaskID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(TaskID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct FactID : IEquatable<FactID>, IComparable<FactID>
	{
		public static readonly FactID None = new FactID(0);
		private readonly int _value;

		public FactID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator FactID(int value) => new FactID(value);
		public static explicit operator int(FactID id) => id._value;
		public static explicit operator long(FactID id) => id._value;
		public static bool operator ==(FactID a, FactID b) => a._value == b._value;
		public static bool operator !=(FactID a, FactID b) => a._value != b._value;

		public bool Equals(FactID other) => _value == other._value;
		public override bool Equals(object obj) => obj is FactID other && Equals(other);
		public override int GetHashCode() => _value;
		/// <summary>
		/// Sorting FactIDs sorts by row key, not by the fact's date; IDate.SortValue is the value
		/// that orders by date.
		/// </summary>
		public int CompareTo(FactID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct CitationID : IEquatable<CitationID>, IComparable<CitationID>
	{
		public static readonly CitationID None = new CitationID(0);
		private readonly int _value;

		public CitationID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator CitationID(int value) => new CitationID(value);
		public static explicit operator int(CitationID id) => id._value;
		public static explicit operator long(CitationID id) => id._value;
		public static bool operator ==(CitationID a, CitationID b) => a._value == b._value;
		public static bool operator !=(CitationID a, CitationID b) => a._value != b._value;

		public bool Equals(CitationID other) => _value == other._value;
		/// <summary>
		/// Equals(object) is false for a boxed int or a boxed SourceID, even one holding the same
		/// number; only a boxed CitationID can match.
		/// </summary>
		public override bool Equals(object obj) => obj is CitationID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(CitationID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct NoteID : IEquatable<NoteID>, IComparable<NoteID>
	{
		public static readonly NoteID None = new NoteID(0);
		private readonly int _value;

		public NoteID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator NoteID(int value) => new NoteID(value);
		public static explicit operator int(NoteID id) => id._value;
		public static explicit operator long(NoteID id) => id._value;
		public static bool operator ==(NoteID a, NoteID b) => a._value == b._value;
		public static bool operator !=(NoteID a, NoteID b) => a._value != b._value;

		public bool Equals(NoteID other) => _value == other._value;
		public override bool Equals(object obj) => obj is NoteID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(NoteID other) => _value.CompareTo(other._value);
		/// <summary>
		/// Gives the bare number, so NoteID(12) prints as "12" with no prefix to tell it from
		/// another kind of key.
		/// </summary>
		public override string ToString() => _value.ToString();
	}

	/// <summary>The key of a row of the tree file; 0 is no row.</summary>
	[Serializable]
	public partial struct WebLinkID : IEquatable<WebLinkID>, IComparable<WebLinkID>
	{
		public static readonly WebLinkID None = new WebLinkID(0);
		private readonly int _value;

		/// <summary>
		/// WebLinkData.ID defaults to this same zero key, so a WebLinkData for a new link reads as
		/// None until a key is assigned.
		/// </summary>
		public WebLinkID(int value) { _value = value; }

		public bool IsValid => _value > 0;

		public static implicit operator WebLinkID(int value) => new WebLinkID(value);
		public static explicit operator int(WebLinkID id) => id._value;
		public static explicit operator long(WebLinkID id) => id._value;
		public static bool operator ==(WebLinkID a, WebLinkID b) => a._value == b._value;
		public static bool operator !=(WebLinkID a, WebLinkID b) => a._value != b._value;

		public bool Equals(WebLinkID other) => _value == other._value;
		public override bool Equals(object obj) => obj is WebLinkID other && Equals(other);
		public override int GetHashCode() => _value;
		public int CompareTo(WebLinkID other) => _value.CompareTo(other._value);
		public override string ToString() => _value.ToString();
	}


	/// <summary>Writes a PersonID as its number; reads a number or a numeric text (filters saved with the ID as text).</summary>
	public class PersonIDJsonConverter : Newtonsoft.Json.JsonConverter
	{
		/// <summary>
		/// Claiming PersonID? as well lets nullable person fields use this converter, so ReadJson
		/// must handle a null token for both types.
		/// </summary>
		public override bool CanConvert(Type objectType) => objectType == typeof(PersonID) || objectType == typeof(PersonID?);

		/// <summary>
		/// The boxed value is unboxed to PersonID and then cast to int, so PersonID 42 is written
		/// as the JSON number 42, not as text or an object.
		/// </summary>
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
			=> writer.WriteValue((int)(PersonID)value);

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			// A JSON null gives None for a plain PersonID, since a struct cannot be null, and a
			// real null for PersonID?.
			if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
				return objectType == typeof(PersonID) ? PersonID.None : (object)null;
			// Convert.ToInt32 with the invariant culture accepts the reader's boxed long for a
			// number token or parses text, so both 42 and "42" read as PersonID 42. Text that is
			// not a whole number throws FormatException, and a value beyond int range throws
			// OverflowException. A floating-point token such as 4.6 is rounded to 5.
			return new PersonID(Convert.ToInt32(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
