using System;

namespace MyFamily.Shared.Interfaces
{
	/// <summary>The fact types every tree has (rows of FactType in data/schema.sql).</summary>
	public partial struct FactTypeID
	{
		public static readonly FactTypeID Name = 1;
		public static readonly FactTypeID Sex = 2;
		public static readonly FactTypeID Birth = 3;
		public static readonly FactTypeID Death = 4;
		public static readonly FactTypeID Marriage = 5;
		public static readonly FactTypeID Burial = 6;
		public static readonly FactTypeID Residence = 7;
		public static readonly FactTypeID Occupation = 8;
		public static readonly FactTypeID Divorce = 9;
		public static readonly FactTypeID Baptism = 10;
		public static readonly FactTypeID ReferenceNumber = 11;
		public static readonly FactTypeID Email = 12;
		public static readonly FactTypeID SSID = 13;
		public static readonly FactTypeID EducationAttendance = 14;
		public static readonly FactTypeID AncestralFileNumber = 15;
		public static readonly FactTypeID Change = 16;
		public static readonly FactTypeID Prefef_FSID = 17;
		public static readonly FactTypeID PersonAutoRIN = 18;
		public static readonly FactTypeID AutoRINUnion = 18;
		public static readonly FactTypeID Relationship = 19;
		public static readonly FactTypeID SourceCitation = 20;
		public static readonly FactTypeID Title = 21;
		public static readonly FactTypeID Nickname = 22;
	}

	/// <summary>The fact type of new fact values.</summary>
	public class FactTypeData
	{
		public FactTypeData(FactTypeID id)
		{
			ID = id;
		}

		public FactTypeData(IFactType type) : this(type.ID)
		{
		}

		public FactTypeID ID { get; }
	}

	/// <summary>The description of a fact.</summary>
	public class Text
	{
		public Text(string value)
		{
			Value = value;
		}

		public string Value { get; }

		public static implicit operator Text(string value) => value == null ? null : new Text(value);
		public static implicit operator string(Text text) => text?.Value;
		public override string ToString() => Value;
	}

	/// <summary>The values of a new fact.</summary>
	public class FactData
	{
		public FactData()
		{
		}

		public FactData(FactTypeData type)
		{
			Type = type.ID;
		}

		public FactData(FactTypeData type, Text text, IDate date, IPlace place) : this(type)
		{
			Text = text;
			Date = date?.ToString();
			Place = place?.DisplayName;
		}

		public FactTypeID Type { get; set; }
		public string Date { get; set; }
		public string Place { get; set; }
		public Text Text { get; set; }
		public bool IsPrivate { get; set; }
	}

	/// <summary>The values of a new person.</summary>
	public class PersonData
	{
		/// <summary>The person's ID, once stored (the person a PersonDeleted event names).</summary>
		public PersonID ID { get; set; }
		public IPersonName Name { get; set; }
		public Sex Sex { get; set; }
	}

	public class TaskData
	{
		/// <summary>The ID the task had; set on the values of a deleted task.</summary>
		public TaskID ID { get; set; }
		public string Text { get; set; }
		public int Priority { get; set; }
		public DateTime? DueDate { get; set; }
		public bool Complete { get; set; }
	}

	public class WebLinkData
	{
		/// <summary>The ID the link had; set on the values of a deleted link.</summary>
		public WebLinkID ID { get; set; }
		public string Name { get; set; }
		public string URL { get; set; }
	}
}
