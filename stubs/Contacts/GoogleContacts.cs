// Stand-in for GoogleContacts: Google sign-in and the Google address book. The sign-in is plain
// and local: the sign-in page's address is the local redirect itself, carrying a new code, so
// opening it hands the code straight to the caller's redirect listener (no Google server, only
// the loopback address). The book's contacts and groups are read from ~/.ftm/contacts/google.csv
// (see ContactsFile). Only the members FTM.UI.Common calls (Contacter.cs, TreeVaultSharingService.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AddressBooks;
using MyFamily.Shared.Contacts;
using GoogleContacts.People;
using GoogleContacts.People.Model;

namespace GoogleContacts
{
	public interface IGoogleServices
	{
		bool IsLoggedIn { get; }

		/// <summary>The contacts of the signed-in account; null while no one is signed in.</summary>
		IGoogleContactsService Contacts { get; }

		/// <summary>Signs in. getCode is given the sign-in page's address for a redirect port and
		/// the redirect address, and returns the code the redirect brought back (null or empty: the
		/// user gave up). onAccessProblem is called when the account gave no access to contacts.</summary>
		Task LoginUserCheckAsync(Func<Func<int, Uri>, string, string> getCode, Action onAccessProblem, CancellationToken ct);

		Task Logout(CancellationToken ct);

		/// <summary>Opens the contact in the program that shows the address book.</summary>
		void OpenContactsDefaultApp(string contactId);
	}

	public class GoogleServices : IGoogleServices
	{
		internal const string Book = "google";
		private const string RedirectUri = "http://localhost/";
		private readonly GoogleContactsService _contacts = new GoogleContactsService();

		public bool IsLoggedIn { get; private set; }

		public IGoogleContactsService Contacts => IsLoggedIn ? _contacts : null;

		/// <summary>Any code the redirect brings back signs in; the stand-in's page always grants
		/// access to contacts, so onAccessProblem is not called.</summary>
		public Task LoginUserCheckAsync(Func<Func<int, Uri>, string, string> getCode, Action onAccessProblem, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			string issued = Guid.NewGuid().ToString("N");
			string code = getCode(port => new Uri($"http://localhost:{port}/?code={issued}&scope=contacts"), RedirectUri);
			ct.ThrowIfCancellationRequested();
			IsLoggedIn = !string.IsNullOrEmpty(code);
			return Task.CompletedTask;
		}

		public Task Logout(CancellationToken ct)
		{
			IsLoggedIn = false;
			return Task.CompletedTask;
		}

		public void OpenContactsDefaultApp(string contactId)
		{
			ContactsFile.Open(Book);
		}
	}
}

namespace GoogleContacts.People
{
	public interface IGoogleContactsService
	{
		/// <summary>The book's contacts, then its groups.</summary>
		Task<IEnumerable<IContactItem>> GetContactsAsync();
	}

	public class GoogleContactsService : IGoogleContactsService
	{
		public Task<IEnumerable<IContactItem>> GetContactsAsync()
			=> ContactsFile.ReadItemsAsync(GoogleServices.Book, row => new GoogleContact(row), (name, contacts) => new GoogleGroup(name, contacts));
	}
}

namespace GoogleContacts.People.Model
{
	public class GoogleContact : AddressBookContact
	{
		internal GoogleContact(ContactRow row)
			: base(row, ContactProvider.Google)
		{
		}
	}

	/// <summary>A contact group of the Google book.</summary>
	public class GoogleGroup : AddressBookGroup
	{
		internal GoogleGroup(string name, IReadOnlyList<AddressBookContact> contacts)
			: base(GoogleServices.Book, name, ContactProvider.Google, contacts)
		{
		}
	}
}
