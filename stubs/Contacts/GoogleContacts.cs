// Stand-in for GoogleContacts: Google sign-in and the Google address book. The sign-in is plain
// and local: the sign-in page's address is the local redirect itself, carrying a new code, so
// opening it hands the code straight to the caller's redirect listener (no Google server, only
// the loopback address). The book's contacts and groups are read from ~/.ftm/contacts/google.csv
// (see ContactsFile). Only the members FTM.UI.Common calls (Contacter.cs, TreeVaultSharingService.cs).
//
// Left for later, as they name the product's types MyFamily.Shared.Contacts.IContactItem,
// IContact and IContactGroup, not written yet: IGoogleContactsService.GetContactsAsync() (a
// Task<IEnumerable<IContactItem>>), and GoogleContact : IContact, GoogleGroup : IContactGroup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AddressBooks;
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
	}

	public class GoogleContactsService : IGoogleContactsService
	{
		/// <summary>The book's contacts, then one group for each group name they name, with its members.</summary>
		internal IList<object> ReadContacts()
		{
			var contacts = ContactsFile.Read(GoogleServices.Book).Select(row => new GoogleContact(row)).ToList();
			var groups = contacts
				.SelectMany(c => c.Groups.Select(g => (group: g, contact: c)))
				.GroupBy(m => m.group, StringComparer.OrdinalIgnoreCase)
				.Select(g => new GoogleGroup(g.Key, g.Select(m => m.contact).ToList()));
			return contacts.Cast<object>().Concat(groups).ToList();
		}
	}
}

namespace GoogleContacts.People.Model
{
	public class GoogleContact : AddressBookContact
	{
		internal GoogleContact(ContactRow row)
			: base(row)
		{
		}
	}

	/// <summary>A contact group of the Google book.</summary>
	public class GoogleGroup
	{
		internal GoogleGroup(string name, IReadOnlyList<GoogleContact> contacts)
		{
			Name = name;
			Id = GoogleServices.Book + " group:" + name;
			Contacts = contacts;
		}

		public string Id { get; }

		public string Name { get; }

		public IReadOnlyList<GoogleContact> Contacts { get; }

		public override string ToString() => Name;
	}
}
