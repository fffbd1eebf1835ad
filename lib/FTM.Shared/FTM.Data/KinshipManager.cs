using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>Works out how two people of the tree are related: the shortest chain of parent, child and spouse steps.</summary>
	public class KinshipManager : IKinshipManager
	{
		private readonly DataManager _dm;

		public KinshipManager(DataManager dm) { _dm = dm; }

		/// <summary>The steps from one person to the other ("I" for the same person); null when they are not related.</summary>
		public IKinship CalculateKinship(PersonID from, PersonID to) => Calculate(from, to, CancellationToken.None);

		/// <summary>
		/// As CalculateKinship; the tree file's connection serves one thread, so the work is done on the
		/// calling thread and the task is complete when it returns.
		/// </summary>
		public Task<IKinship> CalculateKinshipAsync(PersonID from, PersonID to, CancellationToken token)
		{
			try
			{
				return Task.FromResult(Calculate(from, to, token));
			}
			catch (OperationCanceledException)
			{
				return Task.FromCanceled<IKinship>(token);
			}
		}

		/// <summary>True when the kinship is made of parent steps only: the relative is an ancestor.</summary>
		public bool IsAncestor(IKinship kinship)
			=> kinship != null && !string.IsNullOrEmpty(kinship.Role) && kinship.Role.All(c => c == 'F' || c == 'M' || c == 'P');

		private IKinship Calculate(PersonID from, PersonID to, CancellationToken token)
		{
			if (!from.IsValid || !to.IsValid)
				return null;
			if (from == to)
				return new Kinship(to, "I");
			// Breadth first; blood steps are tried before spouse steps, so of two chains of one length the blood one wins.
			var roles = new Dictionary<int, string> { [(int)from] = "" };
			var queue = new Queue<int>();
			queue.Enqueue((int)from);
			while (queue.Count > 0)
			{
				token.ThrowIfCancellationRequested();
				int id = queue.Dequeue();
				foreach (var step in Steps(id))
				{
					if (roles.ContainsKey(step.Item1))
						continue;
					string role = roles[id] + KinshipRole.Genderize(step.Item2, SexOf(step.Item1));
					if (step.Item1 == (int)to)
						return new Kinship(to, role);
					roles[step.Item1] = role;
					queue.Enqueue(step.Item1);
				}
			}
			return null;
		}

		private IEnumerable<Tuple<int, string>> Steps(int id)
		{
			foreach (var r in _dm.Db.Query("SELECT r.Person1ID, r.Person2ID FROM ChildRelationship c JOIN Relationship r ON r.ID = c.RelationshipID WHERE c.PersonID = $p0", id))
				foreach (var p in new[] { Row.L(r, "Person1ID"), Row.L(r, "Person2ID") }.Where(p => p != 0))
					yield return Tuple.Create((int)p, "P");
			foreach (var r in _dm.Db.Query("SELECT c.PersonID FROM Relationship r JOIN ChildRelationship c ON c.RelationshipID = r.ID WHERE r.Person1ID = $p0 OR r.Person2ID = $p0", id))
				yield return Tuple.Create((int)Row.L(r, "PersonID"), "C");
			foreach (var r in _dm.Db.Query("SELECT Person1ID, Person2ID FROM Relationship WHERE Person1ID = $p0 OR Person2ID = $p0", id))
				foreach (var p in new[] { Row.L(r, "Person1ID"), Row.L(r, "Person2ID") }.Where(p => p != 0 && p != id))
					yield return Tuple.Create((int)p, "E");
		}

		private Sex SexOf(int id) => (Sex)Row.L(_dm.Db.Query("SELECT Sex FROM Person WHERE ID = $p0", id).FirstOrDefault(), "Sex");
	}
}
