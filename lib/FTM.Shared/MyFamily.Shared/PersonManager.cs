/*
 * Abstract base for looking up people: every member is left to derived classes, so this type holds
 * no state and fixes no behaviour of its own.
 */
using System;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>The people of the open tree (IDataService.People).</summary>
	public abstract class PersonManager : IPersonManager
	{
		public abstract int Count { get; }
		public abstract IPerson Get(PersonID id);
		public abstract IPerson Create(PersonData data);
		public abstract IPerson Find(Predicate<IPerson> match);
		/// <summary>
		/// The sorted list is available only after the returned task completes.
		/// </summary>
		public abstract Task<IFtmPersonSortedList> GetSortedBySortOrder(FtmPersonSortOrder order, FtmSortDirection direction, PersonFormatInfo format);
	}
}
