using System;
using System.Collections.Generic;

namespace MyFamily.Shared.Contacts
{
	/// <summary>The address book a contact or guest came from.</summary>
	public enum ContactProvider
	{
		None,
		FamilyTreeMaker,
		Google,
		Outlook,
		Windows,
		WindowsPeople,
		OutlookNew
	}

	/// <summary>An entry of an address book: a contact or a group of contacts.</summary>
	public interface IContactItem
	{
		ContactProvider Provider { get; }

		/// <summary>The entry's id in its address book.</summary>
		string ProviderID { get; }
	}

	public interface IName
	{
		string DisplayName { get; }
	}

	public interface IEmailAddress
	{
		string Address { get; }
	}

	public interface IContact : IContactItem
	{
		IName Name { get; }

		IEnumerable<IEmailAddress> EmailAddresses { get; }

		IEnumerable<string> Phones { get; }

		/// <summary>The groups the contact belongs to.</summary>
		IEnumerable<IContactGroup> Memberships { get; }

		DateTime? Birthday { get; }

		string Note { get; }

		/// <summary>The contact's picture: an image source or a file path; null when none.</summary>
		object Photo { get; }
	}

	public interface IContactGroup : IContactItem
	{
		string Name { get; }

		IEnumerable<IContactItem> GroupContacts { get; }
	}
}

namespace MyFamily.Shared.Contacts
{
	/// <summary>The address-book contacts found to match a person of the tree.</summary>
	public class PersonContactMatchesEventArgs : EventArgs
	{
		public PersonContactMatchesEventArgs(MyFamily.Shared.Interfaces.PersonID personId, IList<PersonContactMatch> matches)
		{
			PersonId = personId;
			Matches = matches;
		}

		public MyFamily.Shared.Interfaces.PersonID PersonId { get; }

		public IList<PersonContactMatch> Matches { get; }
	}

	/// <summary>A contact found to match a person.</summary>
	public class PersonContactMatch
	{
		public PersonContactMatch(IContact contact)
		{
			Contact = contact;
		}

		public IContact Contact { get; }
	}
}
