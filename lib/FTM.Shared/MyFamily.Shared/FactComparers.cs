using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>Orders facts by their dates; facts without a date come last.</summary>
	public class FactDateComparer : IComparer<IFact>
	{
		public int Compare(IFact x, IFact y)
		{
			return CompareDates(x?.Date, y?.Date);
		}

		internal static int CompareDates(IDate x, IDate y)
		{
			if (x == null)
				return y == null ? 0 : 1;
			if (y == null)
				return -1;
			return x.CompareTo(y);
		}
	}

	/// <summary>
	/// Orders facts as a life runs: by date, and facts of one date (or both undated) birth and
	/// baptism first, death and burial last, then in the order they were entered.
	/// </summary>
	public class ChronologicalFactComparer : IComparer<IFact>
	{
		public int Compare(IFact x, IFact y)
		{
			int result = FactDateComparer.CompareDates(x?.Date, y?.Date);
			if (result == 0 && x != null && y != null)
			{
				result = LifeOrder(x.Type.ID).CompareTo(LifeOrder(y.Type.ID));
				if (result == 0)
					result = x.ID.CompareTo(y.ID);
			}
			return result;
		}

		private static int LifeOrder(FactTypeID type)
		{
			if (type == FactTypeID.Birth)
				return 0;
			if (type == FactTypeID.Baptism)
				return 1;
			if (type == FactTypeID.Death)
				return 3;
			if (type == FactTypeID.Burial)
				return 4;
			return 2;
		}
	}

	/// <summary>Orders relationships by the date of their preferred fact of one type; those without one come last.</summary>
	public class RelationshipDateComparer : IComparer<IRelationship>
	{
		private readonly FactTypeID _factType;

		public RelationshipDateComparer(FactTypeID factType)
		{
			_factType = factType;
		}

		public int Compare(IRelationship x, IRelationship y)
		{
			return FactDateComparer.CompareDates(x?.Facts?.GetPreferred(_factType)?.Date, y?.Facts?.GetPreferred(_factType)?.Date);
		}
	}
}
