using System;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	public static class PersonNameExtensions
	{
		/// <summary>The name as the format provider writes it (a compressed name, for one).</summary>
		public static string ToString(this IPersonName name, IFormatProvider formatProvider) => name.ToString(null, formatProvider);
	}
}
