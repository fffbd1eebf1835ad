/*
 * Searches the records of the open tree for text that matches a regular expression, on a
 * background thread, and pauses at each match. FindAsync captures the caller's synchronization
 * context in an AsyncOperation and starts a worker. The worker runs the ID queries for the chosen
 * kinds and then reads each record in turn. It posts progress back through the operation, raises
 * MatchFound on the worker itself and blocks on _resume until Resume is called. At the end it
 * clears the busy state, sets _idle and posts FindCompleted with any caught error and the cancel
 * flag. A second FindAsync while a find is running throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FTM.Data;
using MyFamily.Shared.Interfaces;

namespace FTM
{
	/// <summary>The kinds of records a find walks.</summary>
	[Flags]
	public enum FindOptions
	{
		/// <summary>
		/// Flags combine; for example Facts | Notes (5) walks person names, facts and notes.
		/// </summary>
		None = 0,
		/// <summary>Person names and the facts of people and relationships.</summary>
		Facts = 1,
		Media = 2,
		Notes = 4,
		Places = 8,
		/// <summary>Master sources, citations and repositories.</summary>
		Sources = 16,
		Tasks = 32
	}

	public class MatchFoundEventArgs : EventArgs
	{
		public MatchFoundEventArgs(object match)
		{
			Match = match;
		}

		/// <summary>The record with text that matches.</summary>
		public object Match { get; }
	}

	public class FindCompletedEventArgs : AsyncCompletedEventArgs
	{
		public FindCompletedEventArgs(Exception error, bool cancelled) : base(error, cancelled, null)
		{
		}
	}

	/// <summary>
	/// Walks the records of the open tree on a thread of its own and reports each one with text that
	/// matches. MatchFound is raised on that thread, which then waits until Resume is called;
	/// ProgressChanged and FindCompleted reach the thread that started the find.
	/// </summary>
	public class FindReplaceHelper
	{
		private readonly DataManager _dm;
		/// <summary>
		/// Each Set releases one wait and resets the event, so one Resume lets the worker past
		/// exactly one match.
		/// </summary>
		private readonly AutoResetEvent _resume = new AutoResetEvent(false);
		/// <summary>
		/// Starts set because no find is running; FindAsync resets it and Find sets it again.
		/// </summary>
		private readonly ManualResetEvent _idle = new ManualResetEvent(true);
		/// <summary>
		/// Created on the thread that calls FindAsync; Post and PostOperationCompleted run their
		/// callbacks in that thread's synchronization context.
		/// </summary>
		private AsyncOperation _operation;

		public FindReplaceHelper(DataManager dataManager)
		{
			_dm = dataManager;
		}

		public event EventHandler<MatchFoundEventArgs> MatchFound;
		public event ProgressChangedEventHandler ProgressChanged;
		public event EventHandler<FindCompletedEventArgs> FindCompleted;

		public bool IsBusy { get; private set; }
		public bool CancellationPending { get; private set; }

		/// <summary>Set while no find runs.</summary>
		public WaitHandle WaitHandle => _idle;

		public void FindAsync(Regex criteria, FindOptions tables)
		{
			if (IsBusy)
				throw new InvalidOperationException("A find is running.");
			IsBusy = true;
			CancellationPending = false;
			_idle.Reset();
			// Clears a Resume left over from an earlier find, so the first match waits.
			_resume.Reset();
			_operation = AsyncOperationManager.CreateOperation(null);
			new Thread(() => Find(criteria, tables)) { IsBackground = true, Name = "Find and replace" }.Start();
		}

		/// <summary>Lets the find go on after a match.</summary>
		public void Resume()
		{
			_resume.Set();
		}

		public void CancelAsync()
		{
			if (IsBusy)
				CancellationPending = true;
		}

		private void Find(Regex criteria, FindOptions tables)
		{
			Exception error = null;
			try
			{
				List<Func<object>> records = Records(tables);
				// Cancellation is checked once per record, so a cancel made while the worker waits
				// at a match only takes effect after Resume.
				for (int i = 0; i < records.Count && !CancellationPending; i++)
				{
					// The value is posted before the record is read; with 3 records it goes 33,
					// 66, 100.
					int percent = (i + 1) * 100 / records.Count;
					_operation.Post(p => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((int)p, null)), percent);
					object record = records[i]();
					// A null criteria or a null record never matches; null and empty texts are
					// skipped.
					if (criteria == null || record == null || !Texts(record).Any(t => !string.IsNullOrEmpty(t) && criteria.IsMatch(t)))
						continue;
					// Discards a Resume called while no match was pending, so a stray call can't
					// skip this match.
					_resume.Reset();
					// Handlers run on the worker thread, and every MatchFound has to be answered
					// by Resume, or the find stays busy.
					MatchFound?.Invoke(this, new MatchFoundEventArgs(record));
					_resume.WaitOne();
				}
			}
			catch (Exception e)
			{
				// A failing query or record read ends the find, and the exception becomes the
				// Error of FindCompleted.
				error = e;
			}
			// Read before the flags are cleared, so the completion args keep the cancel state.
			bool cancelled = CancellationPending;
			IsBusy = false;
			CancellationPending = false;
			// Set before the completion is posted, so code waiting on WaitHandle can wake before
			// FindCompleted handlers run.
			_idle.Set();
			_operation.PostOperationCompleted(e => FindCompleted?.Invoke(this, (FindCompletedEventArgs)e), new FindCompletedEventArgs(error, cancelled));
		}

		/// <summary>The records of the chosen kinds, each read when its turn comes.</summary>
		private List<Func<object>> Records(FindOptions tables)
		{
			var records = new List<Func<object>>();
			// Each query runs at once, so every ID is fetched up front and Count is known for the
			// percentage; only the record reads are deferred to the closures.
			void Add(string sql, Func<Dictionary<string, object>, object> read)
				=> records.AddRange(_dm.Db.Query(sql).Select(r => (Func<object>)(() => read(r))));

			if ((tables & FindOptions.Facts) != 0)
			{
				// Facts covers both each person's name and every fact row.
				Add("SELECT ID FROM Person ORDER BY ID", r => new FtmNameFact(_dm, (int)Row.L(r, "ID")));
				Add("SELECT ID FROM Fact ORDER BY ID", r => new FtmFact(_dm, (int)Row.L(r, "ID")));
			}
			if ((tables & FindOptions.Places) != 0)
				Add("SELECT ID FROM Place ORDER BY ID", r => _dm.Places.Get((int)Row.L(r, "ID")));
			if ((tables & FindOptions.Sources) != 0)
			{
				Add("SELECT ID FROM MasterSource ORDER BY ID", r => _dm.MasterSources.Get((int)Row.L(r, "ID")));
				Add("SELECT ID FROM Citation ORDER BY ID", r => _dm.Citations.Get((int)Row.L(r, "ID")));
				Add("SELECT ID FROM Repository ORDER BY ID", r => _dm.Repositories.Get((int)Row.L(r, "ID")));
			}
			if ((tables & FindOptions.Media) != 0)
				Add("SELECT ID FROM Media ORDER BY ID", r => _dm.Media.Get((int)Row.L(r, "ID")));
			if ((tables & FindOptions.Notes) != 0)
				Add("SELECT ID FROM Note ORDER BY ID", r => new FtmNote(_dm, (int)Row.L(r, "ID")));
			if ((tables & FindOptions.Tasks) != 0)
				Add("SELECT ID, OwnerType, OwnerID FROM Task ORDER BY ID", r => new FtmTask(_dm, (int)Row.L(r, "ID"), _dm.Owner((OwnerType)Row.L(r, "OwnerType"), Row.L(r, "OwnerID"))));
			return records;
		}

		/// <summary>The texts of a record that a find looks in.</summary>
		private static IEnumerable<string> Texts(object record)
		{
			// The first matching case wins, so a record that implements several interfaces only
			// has the texts of the first one searched.
			switch (record)
			{
				case IPersonName name:
					return new[] { name.ToString() };
				case IFact fact:
					return new[] { fact.Date?.ToString(), fact.Place?.ToString(), fact.Place?.DisplayName, fact.Text };
				case IPlace place:
					return new[] { place.Name?.ToString(), place.DisplayName };
				case IMasterSource source:
					return new[] { source.Title, source.Author, source.PublisherName, source.PublisherLocation, source.CallNumber, source.Comment };
				case ICitation citation:
					return new[] { citation.CitationText, citation.Location, citation.Abbreviation, citation.Footnote };
				case IRepository repository:
					return new[] { repository.Name, repository.Address, repository.Phone, repository.Email };
				case IMedia media:
					return new[] { media.Caption, media.Description };
				case INote note:
					return new[] { note.Text };
				case ITask task:
					return new[] { task.Text };
				default:
					return new string[0];
			}
		}
	}
}
