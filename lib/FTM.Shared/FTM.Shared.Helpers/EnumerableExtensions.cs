using System;
using System.Collections.Generic;

namespace FTM.Shared.Helpers
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// The position of the first item that matches, or -1 when none does.
		/// </summary>
		public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			int index = 0;
			foreach (T item in source)
			{
				if (predicate(item))
				{
					return index;
				}
				++index;
			}

			return -1;
		}
	}
}
