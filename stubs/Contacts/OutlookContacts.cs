// Stand-in for OutlookContacts: the Outlook address book, read from ~/.ftm/contacts/outlook.csv
// (see ContactsFile). Only the members FTM.UI.Common calls (Contacter.cs, TreeVaultSharingService.cs).
//
// Left for later, as they name the product's types MyFamily.Shared.Contacts.IContactItem and
// IContact, not written yet: IOutlookContactsService.GetContactsAsync() (a
// Task<IEnumerable<IContactItem>>) and OutlookContact : IContact.
using System.Collections.Generic;
using System.Linq;
using AddressBooks;

namespace OutlookContacts
{
	public interface IOutlookContactsService
	{
		/// <summary>Opens the contact in the program that shows the address book.</summary>
		void OpenContactsDefaultApp(string contactId);
	}

	public class OutlookContactsService : IOutlookContactsService
	{
		internal const string Book = "outlook";

		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}

		internal IList<OutlookContact> ReadContacts()
		{
			return ContactsFile.Read(Book).Select(row => new OutlookContact(row)).ToList();
		}
	}

	public class OutlookContact : AddressBookContact
	{
		internal OutlookContact(ContactRow row)
			: base(row)
		{
		}
	}
}
