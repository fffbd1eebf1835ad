using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>Orders children by the date of one of their facts (the birth, say); undated children come last.</summary>
	public class ChildDateComparer : IComparer<IChild>
	{
		private readonly FactTypeID _factType;

		public ChildDateComparer(FactTypeID factType)
		{
			_factType = factType;
		}

		public int Compare(IChild x, IChild y)
		{
			return SortValue(x).CompareTo(SortValue(y));
		}

		private int SortValue(IChild child)
		{
			int? value = child?.Person?.Facts.GetPreferred(_factType)?.Date?.SortValue;
			return value.HasValue && value.Value != 0 ? value.Value : int.MaxValue;
		}
	}
}
