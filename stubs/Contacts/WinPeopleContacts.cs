// Stand-in for WinPeopleContacts: the Windows People address book, read from
// ~/.ftm/contacts/people.csv (see ContactsFile). Only the members FTM.UI.Common calls
// (Contacter.cs, ImportedContactCollection.cs, TreeVaultSharingService.cs).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AddressBooks;
using MyFamily.Shared.Contacts;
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

		/// <summary>The book's contacts, then its groups; null where access is refused (never
		/// here: the file-backed book grants it).</summary>
		public Task<IEnumerable<IContactItem>> GetContactsAsync()
			=> ContactsFile.ReadItemsAsync(Book, row => new PeopleContact(row), (name, contacts) => new AddressBookGroup(Book, name, ContactProvider.WindowsPeople, contacts));
	}
}

namespace WinPeopleContacts.Model
{
	public class PeopleContact : AddressBookContact
	{
		internal PeopleContact(ContactRow row)
			: base(row, ContactProvider.WindowsPeople)
		{
		}
	}
}
