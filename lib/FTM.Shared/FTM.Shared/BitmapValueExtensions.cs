namespace FTM.Shared
{
	public static class BitmapValueExtensions
	{
		/// <summary>True when every bit of the value is set in the bitmap (a setting holding flags).</summary>
		public static bool ContainsBitmapValue(this long bitmap, long value)
		{
			return (bitmap & value) == value;
		}
	}
}
