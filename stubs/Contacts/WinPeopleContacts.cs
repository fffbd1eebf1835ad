// Stand-in for WinPeopleContacts: the Windows People address book, read from
// ~/.ftm/contacts/people.csv (see ContactsFile). Only the members FTM.UI.Common calls
// (Contacter.cs, ImportedContactCollection.cs, TreeVaultSharingService.cs).
//
// Left for later, as they name the product's types MyFamily.Shared.Contacts.IContactItem and
// IContact, not written yet: WinPeopleContactManager.GetContactsAsync() (a
// Task<IEnumerable<IContactItem>>, null where access is refused) and PeopleContact : IContact.
using System.Collections.Generic;
using System.Linq;
using AddressBooks;
using WinPeopleContacts.Model;

namespace WinPeopleContacts
{
	public class WinPeopleContactManager
	{
		internal const string Book = "people";

		/// <summary>True where this system has the People book: the file-backed stand-in has it
		/// on every system.</summary>
		public static bool IsCompatibleWinVersion => true;

		/// <summary>Opens the contact in the program that shows the address book.</summary>
		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}

		internal IList<PeopleContact> ReadContacts()
		{
			return ContactsFile.Read(Book).Select(row => new PeopleContact(row)).ToList();
		}
	}
}

namespace WinPeopleContacts.Model
{
	public class PeopleContact : AddressBookContact
	{
		internal PeopleContact(ContactRow row)
			: base(row)
		{
		}
	}
}
