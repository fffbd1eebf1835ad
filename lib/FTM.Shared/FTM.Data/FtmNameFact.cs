/*
 * Presents a person's name as a fact of the Name type, holding only the person's ID and reading
 * the name from the person's row through DataManager.People on every access. Setting Text parses
 * the new value and writes its given, family and suffix parts back to that row.
 */
using System;
using System.Collections.Generic;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>
	/// A person's name as a fact of the Name type: the name's parts are the person's row, and its
	/// text is the stored form "Given /Family/ Suffix".
	/// </summary>
	public class FtmNameFact : IFact, IPersonName
	{
		private readonly DataManager _dm;
		private readonly PersonID _person;

		public FtmNameFact(DataManager dm, PersonID person)
		{
			_dm = dm;
			_person = person;
		}

		private IPersonName Name => _dm.People.Get(_person).Name;

		/// <summary>
		/// The ID is always 0, so equality and hashing go by the person instead.
		/// </summary>
		public FactID ID => 0;
		public object Owner => _dm.People.Get(_person);
		public IFactType Type => _dm.FactTypes.Get(FactTypeID.Name);
		public IDate Date => null;
		public IPlace Place => null;
		public bool IsPrivate => false;
		public bool IsPreferred => true;

		public string Text
		{
			get => Name.Text;
			set
			{
				var name = new PersonName(value);
				// This writes straight to the Person row, not through RunCommand, so it adds no
				// change log entry.
				_dm.Db.Update("Person", (int)_person, new Dictionary<string, object> { ["GivenName"] = name.GivenName, ["FamilyName"] = name.FamilyName, ["NameSuffix"] = name.NameSuffix });
			}
		}

		public string GivenName => Name.GivenName;
		public string FamilyName => Name.FamilyName;
		public string NameSuffix => Name.NameSuffix;

		public string ToString(string format) => Name.ToString(format);
		public string ToString(string format, IFormatProvider formatProvider) => Name.ToString(format, formatProvider);
		public override string ToString() => Name.ToString();
		/// <summary>
		/// Two instances for the same person are equal, and this matches GetHashCode, which uses
		/// the same person ID.
		/// </summary>
		public override bool Equals(object obj) => obj is FtmNameFact n && n._person == _person;
		public override int GetHashCode() => (int)_person;
	}
}
