/*
 * COM result codes; S_OK, zero, marks success.
 */
using System;

namespace FTM
{
	public static class NativeMethods
	{
		/// <summary>COM result codes.</summary>
		public static class HResult
		{
			public const UInt32 S_OK = 0;
		}
	}
}
