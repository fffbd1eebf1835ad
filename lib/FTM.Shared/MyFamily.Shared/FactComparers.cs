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
