// Stand-in for OutlookContacts: the Outlook address book, read from ~/.ftm/contacts/outlook.csv
// (see ContactsFile). Only the members FTM.UI.Common calls (Contacter.cs, TreeVaultSharingService.cs).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AddressBooks;
using MyFamily.Shared.Contacts;

namespace OutlookContacts
{
	public interface IOutlookContactsService
	{
		/// <summary>Opens the contact in the program that shows the address book.</summary>
		void OpenContactsDefaultApp(string contactId);

		/// <summary>The book's contacts, then its groups.</summary>
		Task<IEnumerable<IContactItem>> GetContactsAsync();
	}

	public class OutlookContactsService : IOutlookContactsService
	{
		internal const string Book = "outlook";

		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}

		public Task<IEnumerable<IContactItem>> GetContactsAsync()
			=> ContactsFile.ReadItemsAsync(Book, row => new OutlookContact(row), (name, contacts) => new AddressBookGroup(Book, name, ContactProvider.Outlook, contacts));
	}

	public class OutlookContact : AddressBookContact
	{
		internal OutlookContact(ContactRow row)
			: base(row, ContactProvider.Outlook)
		{
		}
	}
}
