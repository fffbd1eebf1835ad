/*
 * The managers build DbContact and DbContactDetail objects from rows of the Contact and
 * ContactDetail tables, copying each column when the object is made. Edits to such an object
 * change nothing in the tree until its Save writes every editable column back. Save returns false,
 * writing nothing, when the row has been deleted in the meantime. ContactValues turns dates into
 * round-trip text and thumbnails into PNG bytes, and reads them back. A detail's Contacts and a
 * contact's ContactDetail are queried again on each access, so each access gives new objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FTM.Data.NextDB.Managers.Data;
using MyFamily.Shared.Contacts;

// The tree's guests: a ContactDetail row is a guest (name, birth date, sex, the tree person and
// the address-book entry it comes from), each Contact row one of its invitation sources (an
// e-mail taken from the tree or typed, or a phone) with its invitation state. Writes go to the
// tree at once and are recorded in its change log.

namespace FTM.Data.NextDB.Managers.Data
{
	/// <summary>
	/// Stored by number in the Status column of Contact. Setting NotInvited through
	/// SetInvitedStatusForEmails also clears the accepted and viewed dates.
	/// </summary>
	public enum InvitationStatus
	{
		NotInvited = 0,
		Invited = 1,
		Accepted = 2,
		Viewed = 3
	}

	/// <summary>
	/// Stored by number in InvitationSourceType. The manager treats 0 and 1 together as the e-mail
	/// kinds (see EmailTypes).
	/// </summary>
	public enum InvitationSourcesType
	{
		/// <summary>An e-mail taken from the tree or an address book.</summary>
		Person = 0,
		/// <summary>An e-mail typed by the user.</summary>
		Mail = 1,
		/// <summary>
		/// Not in EmailTypes, so lookups and status changes by address never match a source of this
		/// type.
		/// </summary>
		Sms = 2
	}

	/// <summary>
	/// Written to ContactDetail.Flag only when a detail is created. DbContactDetail neither reads
	/// nor saves that column.
	/// </summary>
	[Flags]
	public enum ContactFlag
	{
		NONE = 0
	}

	/// <summary>A guest as the sharing service writes it to the tree.</summary>
	public class InvitedPersonInfo
	{
		public long PersonID { get; set; }
		public string PersonName { get; set; }
		public MyFamily.Shared.Date BirthDate { get; set; }
		public string Email { get; set; }
		/// <summary>Phone numbers separated by commas.</summary>
		public string Phone { get; set; }
		public InvitationStatus Status { get; set; }
		public MyFamily.Shared.Interfaces.Sex PersonSex { get; set; }
		public string ContactNote { get; set; }
		public string GuestId { get; set; }
		public string AuthorId { get; set; }
		public long ContactRecordId { get; set; }
		public long ContactDetailRecordId { get; set; }
		public ContactProvider Provider { get; set; }
		public string ProviderID { get; set; }
		public long? PreferredEmailContactID { get; set; }
		public System.Drawing.Image Thumbnail { get; set; }
		public bool IsEditableEmail { get; set; }
		public bool Hidden { get; set; }
		public DateTime? AcceptedModifyDate { get; set; }
		public DateTime? DocViewedDate { get; set; }
	}
}

namespace FTM.Data.NextDB.Managers
{
	/// <summary>
	/// In DbContact the properties are a copy taken when the row was read; Save writes them back.
	/// </summary>
	public interface IDbContact
	{
		long ID { get; }
		string InvitationSource { get; set; }
		/// <summary>
		/// Has no setter, and Save does not write the column, so a source keeps the type it was
		/// created with.
		/// </summary>
		InvitationSourcesType InvitationSourceType { get; }
		InvitationStatus Status { get; set; }
		bool Hidden { get; set; }
		string AuthorID { get; set; }
		DateTime? AcceptedModifyDate { get; set; }
		DateTime? DocViewedDate { get; set; }
		/// <summary>
		/// Read from the tree on each access; null when the detail row is gone.
		/// </summary>
		IDbContactDetail ContactDetail { get; }
		bool Save();
		void Remove();
	}

	/// <summary>
	/// In DbContactDetail the properties are a copy of the row; Save writes back all of them except
	/// ID and GuestID.
	/// </summary>
	public interface IDbContactDetail
	{
		long ID { get; }
		string FamilyName { get; set; }
		string GivenName { get; set; }
		string NameSuffix { get; set; }
		/// <summary>The birth date in its stored (encoded) form.</summary>
		string BirthDate { get; set; }
		/// <summary>The number of the Sex value as text; empty for a guest linked to a tree person.</summary>
		string Sex { get; set; }
		string Notes { get; set; }
		long? PersonID { get; set; }
		ContactProvider Provider { get; set; }
		string ProviderID { get; set; }
		/// <summary>
		/// Set only when the detail is created; Save never changes it.
		/// </summary>
		string GuestID { get; }
		string InvitationData { get; set; }
		long? PreferredEmailContactID { get; set; }
		System.Drawing.Image Thumbnail { get; set; }
		/// <summary>
		/// Queried on each access, in ID order.
		/// </summary>
		IEnumerable<IDbContact> Contacts { get; }
		bool Save();
	}

	public interface IDbContactManager
	{
		IDbContact CreateContact(string invitationSource, InvitationSourcesType type, InvitationStatus status, bool hidden, string authorId, IDbContactDetail detail, DateTime? acceptedModifyDate = null, DateTime? docViewedDate = null);
		object GetDataObject(int id);
		bool ContainsObject(int id);
		IEnumerable<IDbContact> EnumerateAllObjects();
		bool HasAnyRecords();
		IEnumerable<IDbContact> GetContactsByContactDetailId(long contactDetailId);
		/// <summary>The sources of the type that are not hidden, with their state.</summary>
		IEnumerable<(string, InvitationStatus)> GetInvitationSources(InvitationSourcesType type);
		/// <summary>The sources of the type of the guest with the guest id (of the status, where given).</summary>
		IEnumerable<string> GetInvitationSourcesByGroupAndStatus(string guestId, InvitationStatus? status, InvitationSourcesType type);
		/// <summary>Each guest by its key (family, given, suffix, birth date, sex, provider and provider id): its detail id and guest id.</summary>
		Dictionary<string, (long, string)> GetGuestsGroupsDict();
		bool ContainsInvitationSource(string invitationSource);
		/// <summary>The e-mail source (Person or Mail) of the address, any case.</summary>
		IDbContact GetByInvitationSource(string invitationSource);
		void SetInvitedStatusForEmails(IEnumerable<string> emails, InvitationStatus status);
		void StopSharingForEmail(string email);
		void StopSharingAll();
		void RemoveInvitationSourcesForDetailRecord(long contactDetailId, InvitationSourcesType type);
		void RemoveHiddenNotInvitedGuests();
		IEnumerable<string> GetHiddenInvitedGuestsSources(InvitationSourcesType type);
		IEnumerable<long> GetPersonIDs();
		void DeleteDataFromTable();
		void CommitChangesNow();
	}

	public interface IDbContactDetailManager
	{
		IDbContactDetail CreateContactDetail(string familyName, string givenName, string nameSuffix, string birthDate, string sex, string notes, long? imageSource, long? personId, ContactProvider provider, string providerId, string guestId, ContactFlag flag, string invitationData, System.Drawing.Image thumbnail);
		object GetDataObject(int id);
		IEnumerable<long> GetDetailsIdsForProviderAndProviderId(ContactProvider provider, string providerId);
		bool ContainsContact(ContactProvider provider, string providerId);
		void RemoveItemsWithoutSources();
		void CommitChangesNow();
	}

	internal static class ContactValues
	{
		/// <summary>
		/// Uses the round-trip "o" format with the invariant culture, so the overload below reads
		/// back the same ticks and DateTimeKind. A null date gives null.
		/// </summary>
		public static string Date(DateTime? value) => value?.ToString("o", CultureInfo.InvariantCulture);

		/// <summary>
		/// Null, DBNull, non-text values and empty text all read as no date. Text that is not a
		/// valid date throws FormatException.
		/// </summary>
		public static DateTime? Date(object value)
			=> value is string s && s.Length > 0 ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : (DateTime?)null;

		/// <summary>
		/// Returns null for no image, so the column is left empty rather than holding an empty
		/// array.
		/// </summary>
		public static byte[] Image(System.Drawing.Image image)
		{
			if (image == null)
				return null;
			using (var stream = new MemoryStream())
			{
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// FromStream needs its stream for the image's whole life, so the image is copied into a
		/// new Bitmap before both are disposed. Null, non-byte values and empty arrays give null.
		/// </summary>
		public static System.Drawing.Image Image(object value)
		{
			if (!(value is byte[] bytes) || bytes.Length == 0)
				return null;
			using (var stream = new MemoryStream(bytes))
			using (var image = System.Drawing.Image.FromStream(stream))
				return new System.Drawing.Bitmap(image);
		}
	}

	public class DbContactDetail : IDbContactDetail
	{
		private readonly TreeDb _db;

		/// <summary>
		/// Indexing r by name throws KeyNotFoundException when the query did not return that
		/// column. The nullable IDs stay null where the value is null.
		/// </summary>
		internal DbContactDetail(TreeDb db, Dictionary<string, object> r)
		{
			_db = db;
			ID = Row.L(r, "ID");
			FamilyName = r["FamilyName"] as string;
			GivenName = r["GivenName"] as string;
			NameSuffix = r["NameSuffix"] as string;
			BirthDate = r["BirthDate"] as string;
			Sex = r["Sex"] as string;
			Notes = r["Notes"] as string;
			PersonID = r["PersonID"] == null ? (long?)null : Row.L(r, "PersonID");
			Provider = (ContactProvider)Row.L(r, "Provider");
			ProviderID = r["ProviderID"] as string;
			GuestID = r["GuestID"] as string;
			InvitationData = r["InvitationData"] as string;
			PreferredEmailContactID = r["PreferredEmailContactID"] == null ? (long?)null : Row.L(r, "PreferredEmailContactID");
			Thumbnail = ContactValues.Image(r["Thumbnail"]);
		}

		public long ID { get; }
		public string FamilyName { get; set; }
		public string GivenName { get; set; }
		public string NameSuffix { get; set; }
		public string BirthDate { get; set; }
		public string Sex { get; set; }
		public string Notes { get; set; }
		public long? PersonID { get; set; }
		public ContactProvider Provider { get; set; }
		public string ProviderID { get; set; }
		public string GuestID { get; }
		public string InvitationData { get; set; }
		public long? PreferredEmailContactID { get; set; }
		public System.Drawing.Image Thumbnail { get; set; }

		/// <summary>
		/// Reads the rows into a list, so later changes to the table don't alter the returned
		/// sequence.
		/// </summary>
		public IEnumerable<IDbContact> Contacts
			=> _db.Query("SELECT * FROM Contact WHERE ContactDetailID = $p0 ORDER BY ID", ID).Select(r => (IDbContact)new DbContact(_db, r)).ToList();

		/// <summary>
		/// Overwrites every editable column from this copy, including any column changed in the
		/// tree since this object was read. GuestID, ImageSource and Flag are not written.
		/// </summary>
		public bool Save()
		{
			if (_db.Row("ContactDetail", ID) == null)
				return false;
			_db.Update("ContactDetail", ID, new Dictionary<string, object>
			{
				["FamilyName"] = FamilyName, ["GivenName"] = GivenName, ["NameSuffix"] = NameSuffix, ["BirthDate"] = BirthDate, ["Sex"] = Sex,
				["Notes"] = Notes, ["PersonID"] = PersonID, ["Provider"] = (int)Provider, ["ProviderID"] = ProviderID,
				["InvitationData"] = InvitationData, ["PreferredEmailContactID"] = PreferredEmailContactID, ["Thumbnail"] = ContactValues.Image(Thumbnail)
			});
			return true;
		}
	}

	public class DbContact : IDbContact
	{
		private readonly TreeDb _db;
		private readonly long _detailId;

		/// <summary>
		/// _detailId is kept rather than a detail object, so ContactDetail can read the detail
		/// again later.
		/// </summary>
		internal DbContact(TreeDb db, Dictionary<string, object> r)
		{
			_db = db;
			ID = Row.L(r, "ID");
			_detailId = Row.L(r, "ContactDetailID");
			InvitationSource = Row.S(r, "InvitationSource");
			InvitationSourceType = (InvitationSourcesType)Row.L(r, "InvitationSourceType");
			Status = (InvitationStatus)Row.L(r, "Status");
			Hidden = Row.L(r, "Hidden") != 0;
			AuthorID = r["AuthorID"] as string;
			AcceptedModifyDate = ContactValues.Date(r["AcceptedModifyDate"]);
			DocViewedDate = ContactValues.Date(r["DocViewedDate"]);
		}

		public long ID { get; }
		public string InvitationSource { get; set; }
		public InvitationSourcesType InvitationSourceType { get; }
		public InvitationStatus Status { get; set; }
		public bool Hidden { get; set; }
		public string AuthorID { get; set; }
		public DateTime? AcceptedModifyDate { get; set; }
		public DateTime? DocViewedDate { get; set; }

		/// <summary>
		/// Null when the detail row has been deleted.
		/// </summary>
		public IDbContactDetail ContactDetail
			=> _db.Row("ContactDetail", _detailId) is Dictionary<string, object> r ? new DbContactDetail(_db, r) : null;

		/// <summary>
		/// InvitationSource is written as empty text when null, as CreateContact does. Dates go
		/// through ContactValues, so a null date is written as null.
		/// </summary>
		public bool Save()
		{
			if (_db.Row("Contact", ID) == null)
				return false;
			_db.Update("Contact", ID, new Dictionary<string, object>
			{
				["InvitationSource"] = InvitationSource ?? "", ["Status"] = (int)Status, ["Hidden"] = Hidden ? 1 : 0, ["AuthorID"] = AuthorID,
				["AcceptedModifyDate"] = ContactValues.Date(AcceptedModifyDate), ["DocViewedDate"] = ContactValues.Date(DocViewedDate)
			});
			return true;
		}

		/// <summary>
		/// Deletes the row at once. The object keeps its values, and a later Save on it returns
		/// false.
		/// </summary>
		public void Remove() => _db.Delete("Contact", ID);
	}

	public class DbContactManager : IDbContactManager
	{
		/// <summary>
		/// Person (0) and Mail (1): the e-mail source types, used wherever a source is looked up by
		/// address.
		/// </summary>
		private const string EmailTypes = "InvitationSourceType IN (0, 1)";
		private readonly TreeDb _db;

		public DbContactManager(TreeDb db) { _db = db; }

		/// <summary>
		/// The where text is joined into the SQL, so callers put values only in args, referenced as
		/// $p0, $p1 and so on. The result is a list, filled before it is returned.
		/// </summary>
		private IEnumerable<IDbContact> Select(string where, params object[] args)
			=> _db.Query("SELECT * FROM Contact WHERE " + where + " ORDER BY ID", args).Select(r => (IDbContact)new DbContact(_db, r)).ToList();

		/// <summary>
		/// With no detail, returns null and inserts nothing. Otherwise it reads the new row back,
		/// so the returned object carries the stored values.
		/// </summary>
		public IDbContact CreateContact(string invitationSource, InvitationSourcesType type, InvitationStatus status, bool hidden, string authorId, IDbContactDetail detail, DateTime? acceptedModifyDate = null, DateTime? docViewedDate = null)
		{
			if (detail == null)
				return null;
			long id = _db.Insert("Contact", new Dictionary<string, object>
			{
				["ContactDetailID"] = detail.ID, ["InvitationSource"] = invitationSource ?? "", ["InvitationSourceType"] = (int)type, ["Status"] = (int)status,
				["Hidden"] = hidden ? 1 : 0, ["AuthorID"] = authorId, ["AcceptedModifyDate"] = ContactValues.Date(acceptedModifyDate), ["DocViewedDate"] = ContactValues.Date(docViewedDate)
			});
			return (IDbContact)GetDataObject((int)id);
		}

		public object GetDataObject(int id) => _db.Row("Contact", id) is Dictionary<string, object> r ? new DbContact(_db, r) : null;

		/// <summary>
		/// A null scalar means no row was found.
		/// </summary>
		public bool ContainsObject(int id) => _db.Scalar("SELECT ID FROM Contact WHERE ID = $p0", id) != null;

		/// <summary>
		/// "1 = 1" matches every row while keeping Select's WHERE form.
		/// </summary>
		public IEnumerable<IDbContact> EnumerateAllObjects() => Select("1 = 1");

		public bool HasAnyRecords() => _db.Scalar("SELECT ID FROM Contact LIMIT 1") != null;

		public IEnumerable<IDbContact> GetContactsByContactDetailId(long contactDetailId) => Select("ContactDetailID = $p0", contactDetailId);

		/// <summary>
		/// Hidden sources are left out; the type is compared by its number.
		/// </summary>
		public IEnumerable<(string, InvitationStatus)> GetInvitationSources(InvitationSourcesType type)
			=> Select("InvitationSourceType = $p0 AND Hidden = 0", (int)type).Select(c => (c.InvitationSource, c.Status)).ToList();

		/// <summary>
		/// With a null status, $p2 IS NULL is true and every status matches; with a status, only
		/// rows of that status match.
		/// </summary>
		public IEnumerable<string> GetInvitationSourcesByGroupAndStatus(string guestId, InvitationStatus? status, InvitationSourcesType type)
			=> _db.Query("SELECT c.InvitationSource FROM Contact c JOIN ContactDetail d ON d.ID = c.ContactDetailID WHERE d.GuestID = $p0 AND c.InvitationSourceType = $p1 AND ($p2 IS NULL OR c.Status = $p2) ORDER BY c.ID",
				guestId, (int)type, status.HasValue ? (object)(int)status.Value : null).Select(r => Row.S(r, "InvitationSource")).ToList();

		/// <summary>
		/// The key joins the fields with no separator: e.g. family "Smith", given "Ann", no suffix,
		/// birth date and sex null, provider 1, provider id "x7" gives "SmithAnn1x7". Details whose
		/// fields join to the same text share one key.
		/// </summary>
		public Dictionary<string, (long, string)> GetGuestsGroupsDict()
		{
			var result = new Dictionary<string, (long, string)>();
			foreach (var r in _db.Query("SELECT * FROM ContactDetail ORDER BY ID"))
			{
				var d = new DbContactDetail(_db, r);
				string key = $"{d.FamilyName ?? string.Empty}{d.GivenName ?? string.Empty}{d.NameSuffix ?? string.Empty}{d.BirthDate ?? string.Empty}{d.Sex ?? string.Empty}{(int)d.Provider}{d.ProviderID}";
				// Rows come in ID order, so the lowest ID wins for a key.
				if (!result.ContainsKey(key))
					result.Add(key, (d.ID, d.GuestID));
			}
			return result;
		}

		/// <summary>
		/// Matches any type, hidden or not. SQLite's NOCASE folds only ASCII letters. A null
		/// address is looked up as empty text.
		/// </summary>
		public bool ContainsInvitationSource(string invitationSource)
			=> _db.Scalar("SELECT ID FROM Contact WHERE InvitationSource = $p0 COLLATE NOCASE LIMIT 1", invitationSource ?? "") != null;

		/// <summary>
		/// When several e-mail sources share the address, the one with the lowest ID is returned;
		/// null when there is none.
		/// </summary>
		public IDbContact GetByInvitationSource(string invitationSource)
			=> Select(EmailTypes + " AND InvitationSource = $p0 COLLATE NOCASE", invitationSource ?? "").FirstOrDefault();

		/// <summary>
		/// A null list does nothing. Every e-mail source matching an address, ignoring case, is
		/// updated, so a source shared across addresses that differ only in case is set more than
		/// once with the same result.
		/// </summary>
		public void SetInvitedStatusForEmails(IEnumerable<string> emails, InvitationStatus status)
		{
			foreach (string email in emails ?? Enumerable.Empty<string>())
			{
				foreach (var contact in Select(EmailTypes + " AND InvitationSource = $p0 COLLATE NOCASE", email ?? ""))
				{
					contact.Status = status;
					// Returning to NotInvited clears the accepted and viewed dates, so a later
					// invitation starts without them.
					if (status == InvitationStatus.NotInvited)
					{
						contact.AcceptedModifyDate = null;
						contact.DocViewedDate = null;
					}
					contact.Save();
				}
			}
		}

		public void StopSharingForEmail(string email) => SetInvitedStatusForEmails(new[] { email }, InvitationStatus.NotInvited);

		/// <summary>
		/// Collects the source of every contact whose status is not NotInvited, then resets them by
		/// address. Distinct drops exact repeats only.
		/// </summary>
		public void StopSharingAll()
			=> SetInvitedStatusForEmails(Select("Status <> $p0", (int)InvitationStatus.NotInvited).Select(c => c.InvitationSource).Distinct().ToList(), InvitationStatus.NotInvited);

		/// <summary>
		/// Deletes each matching row at once; the list is read before the first delete.
		/// </summary>
		public void RemoveInvitationSourcesForDetailRecord(long contactDetailId, InvitationSourcesType type)
		{
			foreach (var contact in Select("ContactDetailID = $p0 AND InvitationSourceType = $p1", contactDetailId, (int)type))
				contact.Remove();
		}

		/// <summary>
		/// Removes only the sources. Details left without sources stay until
		/// DbContactDetailManager.RemoveItemsWithoutSources runs.
		/// </summary>
		public void RemoveHiddenNotInvitedGuests()
		{
			foreach (var contact in Select("Hidden = 1 AND Status = $p0", (int)InvitationStatus.NotInvited))
				contact.Remove();
		}

		/// <summary>
		/// Hidden sources still counted as invited, viewed or accepted, of the given type.
		/// </summary>
		public IEnumerable<string> GetHiddenInvitedGuestsSources(InvitationSourcesType type)
			=> Select("Hidden = 1 AND Status <> $p0 AND InvitationSourceType = $p1", (int)InvitationStatus.NotInvited, (int)type).Select(c => c.InvitationSource).ToList();

		/// <summary>
		/// Each linked tree person once, in ascending order; guests without a person are skipped.
		/// </summary>
		public IEnumerable<long> GetPersonIDs()
			=> _db.Query("SELECT DISTINCT PersonID FROM ContactDetail WHERE PersonID IS NOT NULL ORDER BY PersonID").Select(r => Row.L(r, "PersonID")).ToList();

		/// <summary>
		/// Sources are deleted before details, so no Contact row is left pointing at a deleted
		/// ContactDetail.
		/// </summary>
		public void DeleteDataFromTable()
		{
			foreach (var contact in EnumerateAllObjects())
				contact.Remove();
			foreach (var r in _db.Query("SELECT ID FROM ContactDetail"))
				_db.Delete("ContactDetail", Row.L(r, "ID"));
		}

		/// <summary>Writes go to the tree at once: nothing is pending.</summary>
		public void CommitChangesNow()
		{
		}
	}

	/// <summary>
	/// Creates and looks up guest details by their address-book provider; their sources are handled
	/// by DbContactManager.
	/// </summary>
	public class DbContactDetailManager : IDbContactDetailManager
	{
		private readonly TreeDb _db;

		public DbContactDetailManager(TreeDb db) { _db = db; }

		/// <summary>
		/// Always inserts a new row, even when a detail with the same provider and provider id
		/// exists. It reads the row back, so the result carries the stored values.
		/// </summary>
		public IDbContactDetail CreateContactDetail(string familyName, string givenName, string nameSuffix, string birthDate, string sex, string notes, long? imageSource, long? personId, ContactProvider provider, string providerId, string guestId, ContactFlag flag, string invitationData, System.Drawing.Image thumbnail)
		{
			long id = _db.Insert("ContactDetail", new Dictionary<string, object>
			{
				["FamilyName"] = familyName, ["GivenName"] = givenName, ["NameSuffix"] = nameSuffix, ["BirthDate"] = birthDate, ["Sex"] = sex, ["Notes"] = notes,
				["ImageSource"] = imageSource, ["PersonID"] = personId, ["Provider"] = (int)provider, ["ProviderID"] = providerId, ["GuestID"] = guestId,
				["Flag"] = (int)flag, ["InvitationData"] = invitationData, ["Thumbnail"] = ContactValues.Image(thumbnail)
			});
			return (IDbContactDetail)GetDataObject((int)id);
		}

		public object GetDataObject(int id) => _db.Row("ContactDetail", id) is Dictionary<string, object> r ? new DbContactDetail(_db, r) : null;

		/// <summary>
		/// A null providerId is compared as empty text. Rows whose ProviderID is NULL never match,
		/// since SQL = does not match NULL.
		/// </summary>
		public IEnumerable<long> GetDetailsIdsForProviderAndProviderId(ContactProvider provider, string providerId)
			=> _db.Query("SELECT ID FROM ContactDetail WHERE Provider = $p0 AND ProviderID = $p1 ORDER BY ID", (int)provider, providerId ?? "").Select(r => Row.L(r, "ID")).ToList();

		public bool ContainsContact(ContactProvider provider, string providerId) => GetDetailsIdsForProviderAndProviderId(provider, providerId).Any();

		/// <summary>
		/// Deletes each detail that has no Contact row, e.g. a guest whose sources were all
		/// removed.
		/// </summary>
		public void RemoveItemsWithoutSources()
		{
			foreach (var r in _db.Query("SELECT ID FROM ContactDetail d WHERE NOT EXISTS (SELECT 1 FROM Contact c WHERE c.ContactDetailID = d.ID)"))
				_db.Delete("ContactDetail", Row.L(r, "ID"));
		}

		/// <summary>
		/// As in DbContactManager, writes are made at once, so nothing is pending here.
		/// </summary>
		public void CommitChangesNow()
		{
		}
	}
}
