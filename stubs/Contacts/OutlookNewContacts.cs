// Stand-in for OutlookNewContacts: the new Outlook's address book, read from
// ~/.ftm/contacts/outlook-new.csv (see ContactsFile); the new Outlook counts as used where that
// file exists. There is no account to sign in to here, so Logout has nothing to end.
// Only the members FTM.UI.Common calls (Contacter.cs, TreeVaultSharingService.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AddressBooks;
using MyFamily.Shared.Contacts;

namespace OutlookNewContacts
{
	public interface IOutlookNewContactsService
	{
		/// <summary>True when the new Outlook holds the user's contacts.</summary>
		bool IsNewOutlookUsed();

		Task Logout(CancellationToken ct);

		/// <summary>Opens the contact in the program that shows the address book.</summary>
		void OpenContactsDefaultApp(string contactId);

		/// <summary>The book's contacts, then its groups.</summary>
		Task<IEnumerable<IContactItem>> GetContactsAsync();
	}

	public class OutlookNewContactsService : IOutlookNewContactsService
	{
		internal const string Book = "outlook-new";

		public bool IsNewOutlookUsed()
		{
			return File.Exists(ContactsFile.PathOf(Book));
		}

		public Task Logout(CancellationToken ct)
		{
			return Task.CompletedTask;
		}

		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}

		public Task<IEnumerable<IContactItem>> GetContactsAsync()
			=> ContactsFile.ReadItemsAsync(Book, row => new OutlookNewContact(row), (name, contacts) => new AddressBookGroup(Book, name, ContactProvider.OutlookNew, contacts));
	}

	public class OutlookNewContact : AddressBookContact
	{
		internal OutlookNewContact(ContactRow row)
			: base(row, ContactProvider.OutlookNew)
		{
		}
	}
}
