using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace FTM.Data
{
	/// <summary>
	/// The SQLite tree file. Every row change goes through Insert/Update/Delete, which record it as a
	/// micro command of the open macro command (the change log), so that it can be undone.
	/// </summary>
	public class TreeDb : IDisposable
	{
		private readonly SqliteConnection _connection;
		private long _macroCommandId;
		private int _macroDepth;

		static TreeDb()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		/// <summary>Opens the file; a path that doesn't exist gets an empty tree from data/schema.sql.</summary>
		public TreeDb(string fileName)
		{
			bool create = !File.Exists(fileName);
			_connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName, Pooling = false }.ToString());
			_connection.Open();
			if (create)
				Execute(ReadText("schema.sql"));
			else
				AddMissingTables();
		}

		/// <summary>
		/// A tree made with an older schema gets the tables and the columns added to it since (each CREATE TABLE of
		/// schema.sql is one line, its columns separated by ", ").
		/// </summary>
		private void AddMissingTables()
		{
			foreach (string line in ReadText("schema.sql").Split('\n').Where(l => l.StartsWith("CREATE TABLE ")))
			{
				string table = line.Substring(13).Split(' ', '(')[0];
				if (Scalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = $p0", table) == null)
				{
					Execute(line);
					continue;
				}
				var columns = new HashSet<string>(Query("PRAGMA table_info(" + table + ")").Select(r => (string)r["name"]), StringComparer.OrdinalIgnoreCase);
				string body = line.Substring(line.IndexOf('(') + 1);
				foreach (string column in body.Substring(0, body.LastIndexOf(')')).Split(new[] { ", " }, StringSplitOptions.None))
					if (!columns.Contains(column.Split(' ')[0]))
						Execute("ALTER TABLE " + table + " ADD COLUMN " + column);
			}
		}

		/// <summary>A change log entry was stored: its macro command ID.</summary>
		public event Action<long> CommandStored;

		/// <summary>The change log entries from the given ID on were undone.</summary>
		public event Action<long> Unrolled;

		public static string ReadText(string name)
		{
			using (var stream = typeof(TreeDb).Assembly.GetManifestResourceStream("FTM.Shared.data." + name))
			using (var reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		public SqliteConnection Connection => _connection;

		// One connection serves every thread (loaders run side by side), one statement at a time.
		public int Execute(string sql, params object[] args)
		{
			lock (_connection)
				using (var cmd = Command(sql, args))
					return cmd.ExecuteNonQuery();
		}

		public object Scalar(string sql, params object[] args)
		{
			lock (_connection)
			using (var cmd = Command(sql, args))
			{
				object o = cmd.ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		public List<Dictionary<string, object>> Query(string sql, params object[] args)
		{
			var rows = new List<Dictionary<string, object>>();
			lock (_connection)
			using (var cmd = Command(sql, args))
			using (var reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < reader.FieldCount; i++)
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					rows.Add(row);
				}
			}
			return rows;
		}

		private const string ParametersMark = "\n-- parameters ";

		/// <summary>SQL kept as text (a filter item) with the values it binds as $p0, $p1, ... after it.</summary>
		public static string WithParameters(string sql, params object[] args)
			=> args.Length == 0 ? sql : sql + ParametersMark + JsonConvert.SerializeObject(args);

		/// <summary>Runs SQL made by WithParameters, binding its values.</summary>
		public List<Dictionary<string, object>> QueryStored(string stored)
		{
			int mark = stored.LastIndexOf(ParametersMark, StringComparison.Ordinal);
			if (mark < 0)
				return Query(stored);
			var args = JsonConvert.DeserializeObject<object[]>(stored.Substring(mark + ParametersMark.Length));
			return Query(stored.Substring(0, mark), args);
		}

		public Dictionary<string, object> Row(string table, long id) => Query("SELECT * FROM " + table + " WHERE ID = $p0", id).FirstOrDefault();

		/// <summary>Values are bound as $p0, $p1, ... in order.</summary>
		private SqliteCommand Command(string sql, object[] args)
		{
			var cmd = _connection.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
				cmd.Parameters.AddWithValue("$p" + i, args[i] ?? DBNull.Value);
			return cmd;
		}

		/// <summary>Starts a macro command; nested calls join the outer one. True when this call started it.</summary>
		public bool BeginCommand(string description, int ownerType = 0, long ownerId = 0, int operationType = 0)
		{
			if (_macroDepth++ != 0)
				return false;
			Execute("INSERT INTO MacroCommand (Date, Description, OwnerType, OwnerID, OperationType) VALUES ($p0, $p1, $p2, $p3, $p4)",
				DateTime.Now.ToString("s"), description, ownerType, ownerId, operationType);
			_macroCommandId = (long)Scalar("SELECT last_insert_rowid()");
			return true;
		}

		/// <summary>Names the record the open macro command is about.</summary>
		public void UpdateCommand(string description, int ownerType, long ownerId)
		{
			if (_macroCommandId != 0)
				Execute("UPDATE MacroCommand SET Description = $p0, OwnerType = $p1, OwnerID = $p2 WHERE ID = $p3", description, ownerType, ownerId, _macroCommandId);
		}

		/// <summary>Ends the macro command; one that changed no row leaves no entry in the change log.</summary>
		public void EndCommand()
		{
			if (--_macroDepth != 0)
				return;
			long id = _macroCommandId;
			_macroCommandId = 0;
			if (Convert.ToInt64(Scalar("SELECT COUNT(*) FROM MicroCommand WHERE MacroCommandID = $p0", id)) == 0)
				Execute("DELETE FROM MacroCommand WHERE ID = $p0", id);
			else
			{
				TrimLog();
				CommandStored?.Invoke(id);
			}
		}

		/// <summary>The change log keeps at most the tree's MacroCommandMaxCount entries (1000 when not set): the oldest go.</summary>
		private void TrimLog()
		{
			long max = Convert.ToInt64(Scalar("SELECT Value FROM Setting WHERE Name = 'MacroCommandMaxCount'") ?? 1000);
			foreach (var r in Query("SELECT ID FROM MacroCommand ORDER BY ID DESC LIMIT -1 OFFSET $p0", max))
			{
				Execute("DELETE FROM MicroCommand WHERE MacroCommandID = $p0", r["ID"]);
				Execute("DELETE FROM MacroCommand WHERE ID = $p0", r["ID"]);
			}
		}

		/// <summary>
		/// Ends the macro command and undoes its row changes, newest first, so it leaves no entry in the change log.
		/// A command inside another only ends: its changes stay in the outer one.
		/// </summary>
		public void CancelCommand()
		{
			if (--_macroDepth != 0)
				return;
			long id = _macroCommandId;
			_macroCommandId = 0;
			foreach (var micro in Query("SELECT * FROM MicroCommand WHERE MacroCommandID = $p0 ORDER BY ID DESC", id))
				UndoMicroCommand(micro);
			Execute("DELETE FROM MicroCommand WHERE MacroCommandID = $p0", id);
			Execute("DELETE FROM MacroCommand WHERE ID = $p0", id);
		}

		private int _transactionDepth;
		private int _recordingPaused;

		/// <summary>Starts a transaction; nested ones are savepoints inside the outer one.</summary>
		public void BeginTransaction() => Execute("SAVEPOINT t" + ++_transactionDepth);

		/// <summary>Keeps the changes of the innermost transaction.</summary>
		public void CommitTransaction() => Execute("RELEASE t" + _transactionDepth--);

		/// <summary>Undoes the changes of the innermost transaction.</summary>
		public void RollbackTransaction()
		{
			Execute("ROLLBACK TO t" + _transactionDepth);
			Execute("RELEASE t" + _transactionDepth--);
		}

		/// <summary>While paused, row changes are not recorded in the change log.</summary>
		public void PauseRecording() => _recordingPaused++;
		public void ResumeRecording() => _recordingPaused--;

		public long Insert(string table, Dictionary<string, object> values)
		{
			var names = values.Keys.ToList();
			Execute("INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.Select((n, i) => "$p" + i)) + ")",
				names.Select(n => values[n]).ToArray());
			long id = (long)Scalar("SELECT last_insert_rowid()");
			Record(table, id, 1, null, Row(table, id));
			return id;
		}

		public void Update(string table, long id, Dictionary<string, object> values)
		{
			var old = Row(table, id);
			var names = values.Keys.ToList();
			var args = names.Select(n => values[n]).Concat(new object[] { id }).ToArray();
			Execute("UPDATE " + table + " SET " + string.Join(", ", names.Select((n, i) => n + " = $p" + i)) + " WHERE ID = $p" + names.Count, args);
			Record(table, id, 2, old, Row(table, id));
		}

		public void Delete(string table, long id)
		{
			var old = Row(table, id);
			if (old == null)
				return;
			Execute("DELETE FROM " + table + " WHERE ID = $p0", id);
			Record(table, id, 3, old, null);
		}

		private void Record(string table, long id, int action, Dictionary<string, object> oldRow, Dictionary<string, object> newRow)
		{
			if (_macroCommandId == 0 || _recordingPaused > 0)
				return;
			Execute("INSERT INTO MicroCommand (MacroCommandID, TableName, RowID, Action, OldRow, NewRow) VALUES ($p0, $p1, $p2, $p3, $p4, $p5)",
				_macroCommandId, table, id, action, oldRow == null ? null : JsonConvert.SerializeObject(oldRow), newRow == null ? null : JsonConvert.SerializeObject(newRow));
		}

		/// <summary>
		/// Undoes the micro commands of the macro commands from the given one to the newest, newest first, and removes
		/// them from the log, in one transaction. Progress goes from 0 to 1; a cancel undoes nothing. With ignoreErrors a
		/// row change that can't be undone is passed over, otherwise the unroll fails and the tree is left as it was.
		/// </summary>
		public void Unroll(long fromMacroCommandId, IProgress<double> progress = null, System.Threading.CancellationToken ct = default, bool ignoreErrors = false)
		{
			BeginTransaction();
			try
			{
				var micros = Query("SELECT * FROM MicroCommand WHERE MacroCommandID >= $p0 ORDER BY ID DESC", fromMacroCommandId);
				for (int i = 0; i < micros.Count; i++)
				{
					ct.ThrowIfCancellationRequested();
					try
					{
						UndoMicroCommand(micros[i]);
					}
					catch (SqliteException) when (ignoreErrors)
					{
					}
					progress?.Report((i + 1) / (double)micros.Count);
				}
				Execute("DELETE FROM MicroCommand WHERE MacroCommandID >= $p0", fromMacroCommandId);
				Execute("DELETE FROM MacroCommand WHERE ID >= $p0", fromMacroCommandId);
				// Any undone change may change who is in a saved list: each is worked out again when read.
				Execute("UPDATE DynamicFilter SET ResultSetIsReady = 0");
				CommitTransaction();
			}
			catch
			{
				RollbackTransaction();
				throw;
			}
			Unrolled?.Invoke(fromMacroCommandId);
		}

		private void UndoMicroCommand(Dictionary<string, object> micro)
		{
			string table = (string)micro["TableName"];
			long rowId = (long)micro["RowID"];
			long action = (long)micro["Action"];
			if (action == 1)
				Execute("DELETE FROM " + table + " WHERE ID = $p0", rowId);
			else
			{
				var old = JsonConvert.DeserializeObject<Dictionary<string, object>>((string)micro["OldRow"]);
				var names = old.Keys.ToList();
				Execute("INSERT OR REPLACE INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.Select((n, i) => "$p" + i)) + ")",
					names.Select(n => old[n]).ToArray());
			}
		}

		public void Dispose() => _connection.Dispose();
	}
}
