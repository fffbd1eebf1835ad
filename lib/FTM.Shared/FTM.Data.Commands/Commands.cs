using System;
using System.Collections.Generic;
using FTM.Shared.Commands;
using MyFamily.Shared.Interfaces;

// The commands of the edits the library makes. Each is a CommandBoundary: the row changes made to the
// open tree while it is alive are one entry of the change log, named by the command.

namespace FTM.Data.Commands.CommandCreators
{
	/// <summary>Creates a command of the given type with the given arguments (those of one of its constructors).</summary>
	internal static class CommandCreator
	{
		internal static T Create<T>(object[] args) where T : CommandBoundary
			=> (T)Activator.CreateInstance(typeof(T), args);
	}

	public static class PersonCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class RelationshipCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class FactCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class MediaCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class TaskCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class WebLinkCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class NoteCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}

	public static class SourceCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}
}

namespace FTM.Data.Commands.Person
{
	public interface IDeletePersonCommand : IDisposable
	{
		/// <summary>Names a person deleted in this entry (after the deletion).</summary>
		void OnPersonDeleted(string name, int id);
		int DeletedCount { get; }
		/// <summary>Ends the entry and undoes what was deleted in it.</summary>
		void CancelCommand();
	}

	/// <summary>Deleting people: one entry for all of them, named by the person or by the count.</summary>
	public class CommandDeletePerson : CommandBoundary, IDeletePersonCommand
	{
		public CommandDeletePerson() : base("Delete person", CommandOwner.Person, null, CommandOperationType.Delete) { }

		public int DeletedCount { get; private set; }

		public void OnPersonDeleted(string name, int id)
		{
			if (++DeletedCount == 1)
				SetOwner(CommandOwner.Person, id, "Delete person " + name);
			else
				SetOwner(CommandOwner.Person, 0, string.Format("Delete {0} people", DeletedCount));
		}
	}

	/// <summary>Adding a relative of a person: name is the new person's, relativeName and relativeId the person's.</summary>
	public abstract class CommandCreateRelative : CommandBoundary
	{
		protected CommandCreateRelative(string what, string name, string relativeName, int? relativeId)
			: base(string.Format("Add {0} {1} of {2}", what, name, relativeName), CommandOwner.Person, relativeId, CommandOperationType.Add) { }
	}

	public class CommandCreateParent : CommandCreateRelative
	{
		public CommandCreateParent(string name, string relativeName, int? relativeId) : base("parent", name, relativeName, relativeId) { }
	}

	public class CommandCreateSpouse : CommandCreateRelative
	{
		public CommandCreateSpouse(string name, string relativeName, int? relativeId) : base("spouse", name, relativeName, relativeId) { }
	}

	public class CommandCreateChild : CommandCreateRelative
	{
		public CommandCreateChild(string name, string relativeName, int? relativeId) : base("child", name, relativeName, relativeId) { }
	}
}

namespace FTM.Data.Commands.Relationship
{
	/// <summary>Attaching an existing person to a person in the given role (M, F, H, W, E, C...).</summary>
	public class CommandAttachPerson : CommandBoundary
	{
		public CommandAttachPerson(int? personId, string personName, string role)
			: base(string.Format("Attach {0} to {1}", role, personName), CommandOwner.Relationship, personId, CommandOperationType.Add) { }
	}

	/// <summary>
	/// Changing the kind or state of many couples (or parent-child ties) at once, over the tree's kinship
	/// transaction. Only named here: the relationship manager writes its rows itself.
	/// </summary>
	public class CommandRelations : FTMCommand
	{
		public CommandRelations(bool couples, FTM.Shared.IKinshipManagerTransactionService transactionService, bool changeNature)
			: base(couples ? "Change relationships" : "Change parent-child relationships", couples ? CommandOwner.Relationship : CommandOwner.Child, 0, CommandOperationType.Modify)
		{
			TransactionService = transactionService;
			ChangeNature = changeNature;
		}

		public FTM.Shared.IKinshipManagerTransactionService TransactionService { get; }
		public bool ChangeNature { get; }
	}
}

namespace FTM.Data.Commands.Fact
{
	/// <summary>The member of a fact an edit changes.</summary>
	public enum FactMember
	{
		Date,
		Place,
		Text
	}

	public interface ICreateFactCommand : IDisposable
	{
		/// <summary>Names the person the new fact belongs to.</summary>
		void Update(IPerson person);
	}

	public class CommandCreateFact : CommandBoundary, ICreateFactCommand
	{
		public CommandCreateFact(FactData data) : base("Add fact", CommandOwner.Person, null, CommandOperationType.Add) { }

		public void Update(IPerson person) => SetOwner(CommandOwner.Person, (int)person.ID, "Add fact to " + person);
	}

	public class CommandEditFact : CommandBoundary
	{
		private readonly IFact _fact;

		public CommandEditFact(IFact fact)
			: base("Edit fact " + fact?.Type?.Label, CommandOwner.Fact, fact == null ? null : (object)(int)fact.ID, CommandOperationType.Modify)
		{
			_fact = fact;
		}

		/// <summary>Stores the member of the data in the fact.</summary>
		public void Update(FactData data, FactMember member)
		{
			if (member == FactMember.Text)
				_fact.Text = data.Text?.ToString();
			else if (member == FactMember.Place && _fact is FtmFact fact)
				fact.SetPlace(data.Place);
		}
	}
}

namespace FTM.Data.Commands.Media
{
	public class CommandEditMedia : CommandBoundary
	{
		public CommandEditMedia(List<IMedia> media, IMediaContainer container, bool caption, bool description)
			: base("Edit media " + (media != null && media.Count == 1 ? media[0].Caption : ""), CommandOwner.Media,
				media != null && media.Count == 1 ? (object)(int)media[0].ID : null, CommandOperationType.Modify) { }
	}
}

namespace FTM.Data.Commands.Notes
{
	public class CommandEditNote : CommandBoundary
	{
		public CommandEditNote(INoteItemOwner note, IDataService dataService)
			: base("Edit note", Owner(note), OwnerId(note), CommandOperationType.Modify) { }

		private static CommandOwner Owner(INoteItemOwner note)
		{
			switch (note?.NoteOwner)
			{
				case NoteOwner.Person: return CommandOwner.Person;
				case NoteOwner.Fact: return note.Person != null ? CommandOwner.Person : CommandOwner.Fact;
				case NoteOwner.FactOnRelationship:
				case NoteOwner.Relationship: return CommandOwner.Relationship;
				case NoteOwner.Media: return CommandOwner.Media;
				case NoteOwner.Citation: return CommandOwner.Citation;
				case NoteOwner.Place: return CommandOwner.Place;
				default: return CommandOwner.Empty;
			}
		}

		private static object OwnerId(INoteItemOwner note)
		{
			if (note == null)
				return null;
			if (note.Person != null) return (int)note.Person.ID;
			if (note.Relationship != null) return (int)note.Relationship.ID;
			if (note.Fact != null) return (int)note.Fact.ID;
			if (note.Media != null) return (int)note.Media.ID;
			if (note.Source != null) return (int)note.Source.ID;
			if (note.Place != null) return (int)note.Place.ID;
			return null;
		}
	}
}

namespace FTM.Data.Commands.Sources
{
	public interface ISourceCommandPostUpdate : IDisposable
	{
		/// <summary>Names the source or citation edited, once it is known.</summary>
		void UpdateCommand(int id, string name);
	}

	public class CommandEditSource : CommandBoundary, ISourceCommandPostUpdate
	{
		public CommandEditSource() : base("Edit source", CommandOwner.Source, null, CommandOperationType.Modify) { }

		public void UpdateCommand(int id, string name) => SetOwner(CommandOwner.Source, id, "Edit source " + name);
	}

	public class CommandEditCitation : CommandBoundary, ISourceCommandPostUpdate
	{
		public CommandEditCitation() : base("Edit citation", CommandOwner.Citation, null, CommandOperationType.Modify) { }

		public void UpdateCommand(int id, string name) => SetOwner(CommandOwner.Citation, id, "Edit citation " + name);
	}
}

namespace FTM.Data.Commands.Tasks
{
	public interface ITaskCreateCommand : IDisposable
	{
		/// <summary>Names the person the new task belongs to.</summary>
		void Update(IPerson person);
	}

	public class CommandCreateTask : CommandBoundary, ITaskCreateCommand
	{
		public CommandCreateTask(CommandOwner owner) : base("Add task", owner, null, CommandOperationType.Add) { }

		public void Update(IPerson person) => SetOwner(CommandOwner.Person, (int)person.ID, "Add task for " + person);
	}

	public class CommandEditTask : CommandBoundary
	{
		public CommandEditTask(ITask task) : base("Edit task", CommandOwner.Task, (int)task.ID, CommandOperationType.Modify) { }

		public CommandEditTask(IPerson person) : base("Edit task for " + person, CommandOwner.Person, person == null ? null : (object)(int)person.ID, CommandOperationType.Modify) { }
	}

	public class CommandDeleteTask : CommandBoundary
	{
		public CommandDeleteTask(int count, IPerson person)
			: base(string.Format("Delete {0} task(s) of {1}", count, person), CommandOwner.Person, person == null ? null : (object)(int)person.ID, CommandOperationType.Delete) { }
	}
}

namespace FTM.Data.Commands.WebLinks
{
	public class CommandCreateWebLink : CommandBoundary
	{
		public CommandCreateWebLink(PersonID person, string name) : base("Add web link for " + name, CommandOwner.Person, (int)person, CommandOperationType.Add) { }
	}

	public class CommandEditWebLink : CommandBoundary
	{
		public CommandEditWebLink(PersonID person, string name) : base("Edit web link of " + name, CommandOwner.Person, (int)person, CommandOperationType.Modify) { }
	}

	public class CommandDeleteWebLink : CommandBoundary
	{
		public CommandDeleteWebLink(PersonID person, string name) : base("Delete web link of " + name, CommandOwner.Person, (int)person, CommandOperationType.Delete) { }
	}
}

namespace FTM.Data.Commands
{
	/// <summary>A change log entry hidden from the change log: the row changes made while it is alive.</summary>
	public class HiddenCommand : IDisposable
	{
		private readonly DataManager _dataManager;
		private bool _disposed;

		public HiddenCommand(string description)
		{
			_dataManager = CommandManager.Current?.DataManager;
			_dataManager?.Db.BeginCommand(description);
		}

		public void Dispose()
		{
			if (_disposed || _dataManager == null)
				return;
			_disposed = true;
			Action<long> hide = id => _dataManager.NextDB.DbChangeLogManager.HideMacroCommandById(id, true);
			_dataManager.Db.CommandStored += hide;
			try
			{
				_dataManager.Db.EndCommand();
			}
			finally
			{
				_dataManager.Db.CommandStored -= hide;
			}
		}
	}
}

namespace FTM.Data.Commands
{
	/// <summary>The edit of one found text (Find and Replace's Replace).</summary>
	public class CommandReplaceText : CommandBoundary
	{
		public CommandReplaceText(string replaceWith) : base("Replace with \"" + replaceWith + "\"", CommandOwner.Empty, null, CommandOperationType.Modify) { }
	}

	/// <summary>The edits of a Replace All run, one change log entry, alive from the start of the run to its end.</summary>
	public class CommandReplaceAllText : CommandBoundary
	{
		public CommandReplaceAllText(string find, string replaceWith)
			: base("Replace all \"" + find + "\" with \"" + replaceWith + "\"", CommandOwner.Empty, null, CommandOperationType.Modify) { }
	}
}

namespace FTM.Data.Commands.Guests
{
	public class CommandDeleteGuest : CommandBoundary
	{
		public CommandDeleteGuest(string guestName) : base("Delete guest " + guestName, CommandOwner.Empty, null, CommandOperationType.Delete) { }

		public CommandDeleteGuest(int count) : base(string.Format("Delete {0} guest(s)", count), CommandOwner.Empty, null, CommandOperationType.Delete) { }
	}
}

namespace FTM.Data.Commands.CommandCreators
{
	public static class GuestsCommandCreator
	{
		public static T Create<T>(params object[] args) where T : CommandBoundary => CommandCreator.Create<T>(args);
	}
}
