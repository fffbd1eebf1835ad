// Stand-in for WindowsContacts: the Windows address book, read from
// ~/.ftm/contacts/windows.csv (see ContactsFile). Only the members FTM.UI.Common calls
// (Contacter.cs, TreeVaultSharingService.cs).
//
// Left for later, as they name the product's types MyFamily.Shared.Contacts.IContactItem and
// IContact, not written yet: ContactManager.GetContactsAsync() (a Task<IEnumerable<IContactItem>>)
// and WindowsContact : IContact.
using System.Collections.Generic;
using System.Linq;
using AddressBooks;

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

		internal IList<WindowsContact> ReadContacts()
		{
			return ContactsFile.Read(Book).Select(row => new WindowsContact(row)).ToList();
		}
	}

	public class WindowsContact : AddressBookContact
	{
		internal WindowsContact(ContactRow row)
			: base(row)
		{
		}
	}
}
