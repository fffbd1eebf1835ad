using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.DF.DataObjectProvider.Journal;
using FTM.Data.NextDB.Managers.Data;
using FTM.Data.NextDB.Managers.Extended;
using FTM.Data.NextDB.Objects;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

// People and facts as the sharing service reads them: a person's name, sex and birth date in their
// stored form, facts by the NextDB fact type numbers (50 e-mail, 52 phone), and the people who may
// be invited as guests.

namespace FTM.Data.NextDB.Managers.Data
{
	/// <summary>A person or fact of the tree was saved (a change was stored in the change log).</summary>
	public class DataEventArgs : EventArgs
	{
		public DataEventArgs(long id)
		{
			ID = id;
		}

		/// <summary>The change log entry that was stored.</summary>
		public long ID { get; }
	}

	public interface IDbFact
	{
		long ID { get; }
		string Text { get; }
		bool IsPreferred { get; }
	}

	public interface IDbPerson
	{
		long ID { get; }
		/// <summary>The name as "Given Family Suffix".</summary>
		string FullName { get; }
		string GivenName { get; }
		string FamilyName { get; }
		string NameSuffix { get; }
		/// <summary>The number of the Sex value as text.</summary>
		string Sex { get; }
		/// <summary>The preferred birth date in its stored (encoded) form; empty when none.</summary>
		string BirthDate { get; }
		long PreferredMediaFileId { get; }
		IMedia PreferredMediaFile { get; }
		/// <summary>The person's facts of the NextDB fact type number.</summary>
		IList<IDbFact> GetFacts(int factTypeId);
	}

	/// <summary>The NextDB fact type numbers callers name and the tree's fact types they are.</summary>
	public static class NextDbFactTypes
	{
		public const int Email = 50;
		public const int Phone = 52;

		/// <summary>The tree's fact type of the number; null for one the tree has no type for (phone).</summary>
		public static FactTypeID? ToFactType(int factTypeId) => factTypeId == Email ? FactTypeID.Email : (FactTypeID?)null;
	}

	public class DbFact : IDbFact
	{
		internal DbFact(Dictionary<string, object> r)
		{
			ID = Row.L(r, "ID");
			Text = r["Text"] as string;
			IsPreferred = Row.L(r, "Preferred") != 0;
		}

		public long ID { get; }
		public string Text { get; }
		public bool IsPreferred { get; }
	}

	public class DbPerson : IDbPerson
	{
		private readonly DataManager _dm;
		private readonly IPerson _person;

		internal DbPerson(DataManager dm, IPerson person)
		{
			_dm = dm;
			_person = person;
		}

		public long ID => (int)_person.ID;
		public string FullName => _person.Name?.ToString() ?? string.Empty;
		public string GivenName => _person.Name?.GivenName ?? string.Empty;
		public string FamilyName => _person.Name?.FamilyName ?? string.Empty;
		public string NameSuffix => _person.Name?.NameSuffix ?? string.Empty;
		public string Sex => ((int)_person.Sex).ToString();
		public string BirthDate => _person.Birth?.Date?.EncodeDate() ?? string.Empty;
		public long PreferredMediaFileId => _person.Photo == null ? 0 : (int)_person.Photo.ID;
		public IMedia PreferredMediaFile => _person.Photo;

		public IList<IDbFact> GetFacts(int factTypeId)
		{
			FactTypeID? type = NextDbFactTypes.ToFactType(factTypeId);
			if (!type.HasValue)
				return new List<IDbFact>();
			return _dm.Db.Query("SELECT * FROM Fact WHERE PersonID = $p0 AND FactTypeID = $p1 ORDER BY ID", ID, (int)type.Value).Select(r => (IDbFact)new DbFact(r)).ToList();
		}
	}
}

namespace FTM.Data.NextDB.Objects
{
	/// <summary>Age and living state of a person.</summary>
	public static class NextDbPerson
	{
		public const int AdultAge = 18;

		/// <summary>Whether a person born on the date may be living: a birth less than the questionable
		/// death age ago; an unknown birth counts as living when unknownIsLiving.</summary>
		public static bool IsLiving(IDate birthDate, bool unknownIsLiving)
		{
			if (birthDate?.Year == null)
				return unknownIsLiving;
			var age = new Age(new SDNDate(birthDate.Year, birthDate.Month, birthDate.Day));
			return age.Years <= FTM.Shared.DataChecker.DeathAgeQuestionable;
		}
	}
}

namespace FTM.Data.NextDB.Managers.Extended
{
	public interface IExtendedDbPersonManager
	{
		/// <summary>The people who are living adults (or of unknown age), or have an e-mail.</summary>
		IList<int> GetAdultLivingOrHasEmailIDs();
	}
}

namespace FTM.Data.NextDB.Managers
{
	public interface IDbPersonManager
	{
		IDbPerson Get(int id);
		/// <summary>The IDs of all the people of the tree, in ID order.</summary>
		IList<int> GetAllIDs();
		event EventHandler<DataEventArgs> Saved;
	}

	public interface IDbFactManager
	{
		/// <summary>The facts of the NextDB fact types of each of the people who have any.</summary>
		IDictionary<int, IEnumerable<IDbFact>> GetFactsForPeople(IList<int> personIds, IList<int> factTypeIds, bool preferredOnly);
		event EventHandler<DataEventArgs> Saved;
	}

	public class DbPersonManager : IDbPersonManager, IExtendedDbPersonManager
	{
		private readonly DataManager _dm;

		public DbPersonManager(DataManager dm)
		{
			_dm = dm;
			_dm.Db.CommandStored += id => Saved?.Invoke(this, new DataEventArgs(id));
		}

		public event EventHandler<DataEventArgs> Saved;

		public IDbPerson Get(int id) => _dm.People.Get((PersonID)id) is IPerson p ? new DbPerson(_dm, p) : null;

		public IList<int> GetAllIDs() => _dm.Db.Query("SELECT ID FROM Person ORDER BY ID").Select(r => (int)Row.L(r, "ID")).ToList();

		public IList<int> GetAdultLivingOrHasEmailIDs()
		{
			var ids = new List<int>();
			foreach (var r in _dm.Db.Query("SELECT ID FROM Person ORDER BY ID"))
			{
				IPerson person = _dm.People.Get((PersonID)(int)Row.L(r, "ID"));
				bool hasEmail = Convert.ToInt64(_dm.Db.Scalar("SELECT COUNT(*) FROM Fact WHERE PersonID = $p0 AND FactTypeID = $p1", (int)person.ID, (int)FactTypeID.Email)) > 0;
				IDate birth = person.Birth?.Date;
				bool adult = birth?.Year == null || new Age(new SDNDate(birth.Year, birth.Month, birth.Day)).Years >= NextDbPerson.AdultAge;
				if (hasEmail || (!person.IsDead && adult && NextDbPerson.IsLiving(birth, true)))
					ids.Add((int)person.ID);
			}
			return ids;
		}
	}

	public class DbFactManager : IDbFactManager
	{
		private readonly DataManager _dm;

		public DbFactManager(DataManager dm)
		{
			_dm = dm;
			_dm.Db.CommandStored += id => Saved?.Invoke(this, new DataEventArgs(id));
		}

		public event EventHandler<DataEventArgs> Saved;

		public IDictionary<int, IEnumerable<IDbFact>> GetFactsForPeople(IList<int> personIds, IList<int> factTypeIds, bool preferredOnly)
		{
			var result = new Dictionary<int, IEnumerable<IDbFact>>();
			var types = factTypeIds.Select(NextDbFactTypes.ToFactType).Where(t => t.HasValue).Select(t => (int)t.Value).ToList();
			foreach (int personId in personIds)
			{
				var facts = types.SelectMany(t => _dm.Db.Query("SELECT * FROM Fact WHERE PersonID = $p0 AND FactTypeID = $p1 AND ($p2 = 0 OR Preferred = 1) ORDER BY ID", personId, t, preferredOnly ? 1 : 0))
					.Select(r => (IDbFact)new DbFact(r)).ToList();
				if (facts.Count > 0)
					result[personId] = facts;
			}
			return result;
		}
	}

	public class TreeVaultJournalProvider : ITreeVaultJournalProvider
	{
		/// <summary>The tree setting that keeps the cloud document's id.</summary>
		public const string SyncIdSetting = "TreeVaultSyncId";
		private readonly IDbSettingsManager _settings;

		public TreeVaultJournalProvider(IDbSettingsManager settings) { _settings = settings; }

		public Guid? SyncId => Guid.TryParse(_settings.Get(SyncIdSetting), out Guid id) ? id : (Guid?)null;
	}
}
