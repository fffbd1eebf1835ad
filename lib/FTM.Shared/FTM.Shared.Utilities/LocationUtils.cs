using System;
using System.Globalization;

namespace FTM.Shared.Utilities
{
	/// <summary>
	/// Coordinates of places. The map (cartesian) coordinates are degrees on a plate carrée map, so
	/// the two forms differ only in their range: map values are brought into -180..180 degrees.
	/// </summary>
	public static class LocationUtils
	{
		/// <summary>"51° 30' 0\" N, 0° 7' 30\" W": degrees, minutes and seconds with a direction letter.</summary>
		public static string BuildLocationDisplayString(float latitude, float longitude)
		{
			// The direction letters in their order N, S, E, W.
			string nsew = GlobalStrings.DirectionDesignations;
			return Part(latitude, nsew[0], nsew[1]) + ", " + Part(longitude, nsew[2], nsew[3]);
		}

		private static string Part(float value, char positive, char negative)
		{
			// Tenths of a second: a float holds no more than that.
			double seconds = Math.Round(Math.Abs((double)value) * 3600, 1);
			int degrees = (int)(seconds / 3600);
			seconds -= degrees * 3600;
			int minutes = (int)(seconds / 60);
			seconds = Math.Round(seconds - minutes * 60, 1);
			return string.Format(CultureInfo.CurrentCulture, "{0}° {1}' {2}\" {3}", degrees, minutes, seconds, value < 0 ? negative : positive);
		}

		public static float ConvertCartToDeg(this float value)
		{
			return Wrap(value);
		}

		public static float ConvertDegToCart(this float value)
		{
			return Wrap(value);
		}

		private static float Wrap(float value)
		{
			while (value > 180)
				value -= 360;
			while (value < -180)
				value += 360;
			return value;
		}
	}
}
