// Stand-in for the address books: the local file each book reads its contacts from.
// A book's contacts are the rows of ~/.ftm/contacts/<book>.csv (the folder is FTM_CONTACTS where
// that variable is set). The first row names the columns: Name, Email, Group, Phone and Id (any
// order, any case, Id optional); a cell may hold several values separated by ';'. Fields follow
// RFC 4180: a field in double quotes may hold commas, line breaks and "" for a quote.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MyFamily.Shared.Contacts;

namespace AddressBooks
{
	/// <summary>A contact as an address book holds it.</summary>
	public abstract class AddressBookContact : IContact
	{
		private readonly List<IContactGroup> _memberships = new List<IContactGroup>();

		internal AddressBookContact(ContactRow row, ContactProvider provider)
		{
			Id = row.Id;
			DisplayName = row.Name;
			Emails = row.Emails;
			Groups = row.Groups;
			Phones = row.Phones;
			Provider = provider;
		}

		/// <summary>The contact's id in its book: the Id column, else "book:row number".</summary>
		public string Id { get; }

		public string DisplayName { get; }

		public IReadOnlyList<string> Emails { get; }

		/// <summary>The names of the groups the contact belongs to.</summary>
		public IReadOnlyList<string> Groups { get; }

		public IReadOnlyList<string> Phones { get; }

		public ContactProvider Provider { get; }

		public string ProviderID => Id;

		public IName Name => new ContactName(DisplayName);

		public IEnumerable<IEmailAddress> EmailAddresses => Emails.Select(e => (IEmailAddress)new ContactEmailAddress(e)).ToList();

		IEnumerable<string> IContact.Phones => Phones;

		public IEnumerable<IContactGroup> Memberships => _memberships;

		/// <summary>The book's files hold no birthdays, notes or pictures.</summary>
		public DateTime? Birthday => null;

		public string Note => null;

		public object Photo => null;

		internal void AddMembership(IContactGroup group) => _memberships.Add(group);

		public override string ToString() => DisplayName;
	}

	/// <summary>A group of an address book: the contacts whose Group cell names it.</summary>
	public class AddressBookGroup : IContactGroup
	{
		internal AddressBookGroup(string book, string name, ContactProvider provider, IReadOnlyList<AddressBookContact> contacts)
		{
			Name = name;
			Id = book + " group:" + name;
			Provider = provider;
			Contacts = contacts;
		}

		public string Id { get; }

		public string Name { get; }

		public ContactProvider Provider { get; }

		public string ProviderID => Id;

		public IReadOnlyList<AddressBookContact> Contacts { get; }

		public IEnumerable<IContactItem> GroupContacts => Contacts;

		public override string ToString() => Name;
	}

	internal class ContactName : IName
	{
		public ContactName(string displayName) { DisplayName = displayName; }

		public string DisplayName { get; }
	}

	internal class ContactEmailAddress : IEmailAddress
	{
		public ContactEmailAddress(string address) { Address = address; }

		public string Address { get; }
	}

	internal class ContactRow
	{
		public string Id;
		public string Name;
		public IReadOnlyList<string> Emails;
		public IReadOnlyList<string> Groups;
		public IReadOnlyList<string> Phones;
	}

	internal static class ContactsFile
	{
		/// <summary>The folder of the books' files.</summary>
		public static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("FTM_CONTACTS");
				return string.IsNullOrEmpty(folder)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ftm", "contacts")
					: folder;
			}
		}

		public static string PathOf(string book) => Path.Combine(Folder, book + ".csv");

		/// <summary>The book's contacts, then one group for each group name they name (its members
		/// know it among their memberships).</summary>
		public static Task<IEnumerable<IContactItem>> ReadItemsAsync<TContact>(string book, Func<ContactRow, TContact> create, Func<string, IReadOnlyList<AddressBookContact>, AddressBookGroup> createGroup)
			where TContact : AddressBookContact
		{
			return Task.Run(() =>
			{
				var contacts = Read(book).Select(create).ToList();
				var groups = contacts
					.SelectMany(c => c.Groups.Select(g => (group: g, contact: c)))
					.GroupBy(m => m.group, StringComparer.OrdinalIgnoreCase)
					.Select(g => createGroup(g.Key, g.Select(m => (AddressBookContact)m.contact).ToList()))
					.ToList();
				foreach (var group in groups)
					foreach (var contact in group.Contacts)
						contact.AddMembership(group);
				return (IEnumerable<IContactItem>)contacts.Cast<IContactItem>().Concat(groups).ToList();
			});
		}

		/// <summary>The rows of the book's file; none where the file doesn't exist.</summary>
		public static List<ContactRow> Read(string book)
		{
			var rows = new List<ContactRow>();
			string path = PathOf(book);
			if (!File.Exists(path))
				return rows;
			var records = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
			if (records.Count == 0)
				return rows;
			var header = records[0].Select(h => h.Trim().ToLowerInvariant()).ToList();
			string Cell(List<string> record, string column)
			{
				int i = header.IndexOf(column);
				return i >= 0 && i < record.Count ? record[i].Trim() : string.Empty;
			}
			IReadOnlyList<string> Values(string cell) =>
				cell.Split(';').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
			for (int n = 1; n < records.Count; n++)
			{
				var record = records[n];
				if (record.All(string.IsNullOrWhiteSpace))
					continue;
				string id = Cell(record, "id");
				rows.Add(new ContactRow
				{
					Id = id.Length > 0 ? id : book + ":" + n,
					Name = Cell(record, "name"),
					Emails = Values(Cell(record, "email")),
					Groups = Values(Cell(record, "group")),
					Phones = Values(Cell(record, "phone")),
				});
			}
			return rows;
		}

		/// <summary>Opens the book's file in the program the platform opens it with.</summary>
		public static void Open(string book)
		{
			string path = PathOf(book);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
			else
				Process.Start(new ProcessStartInfo("xdg-open", "\"" + path + "\"") { UseShellExecute = false });
		}

		private static List<List<string>> ParseCsv(string text)
		{
			var records = new List<List<string>>();
			var record = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else if (c == '"')
						quoted = false;
					else
						field.Append(c);
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					record.Add(field.ToString());
					field.Clear();
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						i++;
					record.Add(field.ToString());
					field.Clear();
					records.Add(record);
					record = new List<string>();
				}
				else if (c != '\uFEFF' || i > 0)
					field.Append(c);
			}
			if (field.Length > 0 || record.Count > 0)
			{
				record.Add(field.ToString());
				records.Add(record);
			}
			return records;
		}
	}
}
