using System.Linq;
using FTM.Shared;
using FTM.Shared.Commands;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>The kinds and states of relationships as text: "CivilUnion" is "Civil union".</summary>
	public static class RelationshipFormatInfo
	{
		public static string Format(RelationshipNature nature) => Words(nature.ToString());

		public static string Format(RelationshipStatus status) => Words(status.ToString());

		private static string Words(string name)
			=> name.Substring(0, 1) + string.Concat(name.Skip(1).Select(c => char.IsUpper(c) ? " " + char.ToLowerInvariant(c) : c.ToString()));
	}

	/// <summary>The shared services of the program; the open tree's are those of the tree opened last.</summary>
	public class MyFamilyShared
	{
		public static MyFamilyShared Instance { get; } = new MyFamilyShared();

		/// <summary>The transaction over the open tree's kinship data; null when no tree is open.</summary>
		public IKinshipManagerTransactionService KinshipManagerTransactionService => CommandManager.Current?.DataManager;
	}
}
