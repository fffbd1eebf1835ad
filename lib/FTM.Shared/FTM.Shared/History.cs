using System;
using System.Collections.Generic;
using FTM.Shared.Commands;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared
{
	/// <summary>A row of a history list: a record visited, or an entry of the change log.</summary>
	public interface IHistoryItem
	{
		int ID { get; }
		string Name { get; }
		string Description { get; }
		HistoryEntryType Type { get; }
		DateTime Time { get; }
		/// <summary>The kind of record a change log entry is about; null for a visited record.</summary>
		CommandOwner? Owner { get; }
		int? OwnerId { get; }
		CommandOperationType CommandType { get; }
		string ActionTitle { get; }
	}

	/// <summary>A group row of a history list and the rows under it.</summary>
	public interface IHistoryItemContainer : IHistoryItem, IEnumerable<IHistoryItem>
	{
	}

	/// <summary>A record the user visited: its ID and type, a name and description, and when.</summary>
	public class HistoryEntry
	{
		public HistoryEntry(int id, string name, string description, HistoryEntryType type, DateTime time)
		{
			ID = id;
			Name = name;
			Description = description;
			Type = type;
			Time = time;
		}

		public int ID { get; }
		public string Name { get; }
		public string Description { get; }
		public HistoryEntryType Type { get; }
		public DateTime Time { get; }

		public override string ToString() => Name;
	}

	/// <summary>An entry of the change log as the history lists show it: the macro command's ID, title, owner and kind of change.</summary>
	public class HistoryEntryEx : HistoryEntry, IHistoryItem
	{
		public HistoryEntryEx(HistoryEntry entry, string actionTitle, IDetailedMicroCommandInfoProvider2 detailsProvider, CommandOwner? owner, int? ownerId, CommandOperationType commandType)
			: base(entry.ID, entry.Name, entry.Description, entry.Type, entry.Time)
		{
			ActionTitle = actionTitle;
			DetailsProvider = detailsProvider;
			Owner = owner;
			OwnerId = ownerId;
			CommandType = commandType;
		}

		public HistoryEntryEx(int id, string description, HistoryEntryType type, DateTime time, string name)
			: base(id, name, description, type, time)
		{
			ActionTitle = name;
		}

		public string ActionTitle { get; }
		public CommandOwner? Owner { get; }
		public int? OwnerId { get; }
		public CommandOperationType CommandType { get; }
		/// <summary>Gives the row changes (micro commands) of the entry.</summary>
		public IDetailedMicroCommandInfoProvider2 DetailsProvider { get; }
	}

	/// <summary>The records the user visited, kept in the tree; a CAB service.</summary>
	public interface IHistoryListService
	{
		/// <summary>The visits of the record, newest first, one a line: time, tab, description.</summary>
		string RetrieveHistoryTooltip(int id, HistoryEntryType type);
		IList<HistoryEntry> GetHistoryList(HistoryEntryType type);
		void AddHistoryEntry(HistoryEntry entry);
		void RemoveHistoryEntry(int id, HistoryEntryType type);
	}
}

namespace FTM.Shared.Commands
{
	/// <summary>One row change (micro command) of a change log entry.</summary>
	public class CommandInfo
	{
		public CommandInfo(long id, long macroCommandId, string description)
		{
			ID = id;
			MacroCommandId = macroCommandId;
			Description = description;
		}

		public long ID { get; }
		public long MacroCommandId { get; }
		/// <summary>What was done to which row, e.g. "Changed Fact 12".</summary>
		public string Description { get; }
	}

	/// <summary>The row changes (micro commands) of the change log entries (macro commands).</summary>
	public interface IDetailedMicroCommandInfoProvider
	{
		bool MacroCommandHasDetailedCommands(long macroCommandId);
		bool MacroCommandHasAtLeastTwoDetailedCommands(long macroCommandId);
		/// <summary>True when the entry has row changes; the ID of the one change when it has exactly one.</summary>
		bool MacroCommandHasDetailedCommands(long macroCommandId, out long? singleMicroCommandId);
		CommandInfo GetDetailedCommandInfo(long microCommandId);
		IList<long> GetDetailedCommandIdentifiersByMacroCommandId(long macroCommandId, System.Threading.CancellationToken ct);
	}

	/// <summary>The change log panel's side: details shown, printed and compared.</summary>
	public interface IDetailedMicroCommandInfoProvider2 : IDetailedMicroCommandInfoProvider
	{
		void ShowDetailedReportForMacroCommand(long microCommandId);
		bool IsDetailedCommandDescriptionEqualTo(long microCommandId, string nodeFormatStringToCompare);
		System.Threading.Tasks.Task<IList<long>> GetDetailedMicroCommandIdentifiersAsync(long macroCommandId, System.Threading.CancellationToken ct);
	}
}
