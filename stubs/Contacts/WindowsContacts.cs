// Stand-in for WindowsContacts: the Windows address book, read from
// ~/.ftm/contacts/windows.csv (see ContactsFile). Only the members FTM.UI.Common calls
// (Contacter.cs, TreeVaultSharingService.cs).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AddressBooks;
using MyFamily.Shared.Contacts;

namespace WindowsContacts
{
	public class ContactManager
	{
		internal const string Book = "windows";

		/// <summary>Opens the contact in the program that shows the address book.</summary>
		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}

		/// <summary>The book's contacts, then its groups.</summary>
		public Task<IEnumerable<IContactItem>> GetContactsAsync()
			=> ContactsFile.ReadItemsAsync(Book, row => new WindowsContact(row), (name, contacts) => new AddressBookGroup(Book, name, ContactProvider.Windows, contacts));
	}

	public class WindowsContact : AddressBookContact
	{
		internal WindowsContact(ContactRow row)
			: base(row, ContactProvider.Windows)
		{
		}
	}
}
