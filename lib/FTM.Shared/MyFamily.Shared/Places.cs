using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>
	/// A place name in parts, smallest first: "Boston, Suffolk, Massachusetts, USA". Code is the catalogue entry
	/// (null = none, -1 = ignored; a catalogue place with a detail of its own, such as a church, has its
	/// code negated). The detail is Geo4, written before the catalogue name; "CM" writes the catalogue name alone.
	/// </summary>
	public class PlaceName : IPlaceName
	{
		private readonly string[] _parts;
		private string _detail;

		public PlaceName(string text)
		{
			_parts = (text ?? "").Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
		}

		public PlaceName(IPlaceName other) : this(other is PlaceName place ? place.ToString("CM") : other?.ToString())
		{
			_detail = (other as PlaceName)?._detail;
			Code = other?.Code;
			Latitude = (other as PlaceName)?.Latitude;
			Longitude = (other as PlaceName)?.Longitude;
		}

		public int? Code { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public string Country => _parts.Length > 0 ? _parts[_parts.Length - 1] : "";
		public string Geo1 => Part(1);
		public string Geo2 => Part(2);

		public string Geo4
		{
			get { return _detail ?? Part(4); }
			set { _detail = string.IsNullOrWhiteSpace(value) ? null : value.Trim(); }
		}

		// Geo1 is the largest division below the country, Geo4 the smallest.
		private string Part(int level) => _parts.Length - 1 - level >= 0 ? _parts[_parts.Length - 1 - level] : "";

		public string ToString(string format, IFormatProvider formatProvider)
		{
			string name = string.Join(", ", _parts);
			return format == "CM" || _detail == null ? name : (name.Length == 0 ? _detail : _detail + ", " + name);
		}

		public string ToString(string format) => ToString(format, null);
		public override string ToString() => ToString(null, null);

		public override bool Equals(object obj) => obj is IPlaceName other && other.Code == Code && other.ToString() == ToString();
		public override int GetHashCode() => ToString().GetHashCode();
	}

	public static class PlaceNameExtensions
	{
		/// <summary>The place name a text gives ("Boston, Suffolk, Massachusetts, USA").</summary>
		public static IPlaceName DecodePlaceName(this string text) => new PlaceName(text);
	}

	public class PlaceNameFormatInfo
	{
		/// <summary>The country left out when places are shown.</summary>
		public static string HomeCountry { get; set; }
	}

	/// <summary>A catalogue entry found for a typed place.</summary>
	public class PlaceMatch
	{
		public PlaceMatch(PlaceName name) { Name = name; }

		public IPlaceName Name { get; }
	}

	/// <summary>
	/// Matches typed places against the small place catalogue shipped in data/places.txt
	/// (lines "code|full name|parent code|latitude|longitude").
	/// </summary>
	public class PlaceAuthority
	{
		private class Entry
		{
			public int Code, Parent;
			public string Name;
			public double? Lat, Lon;
		}

		private static List<Entry> _catalogue;

		public static string HomeCountry { get; set; }

		public PlaceAuthority()
		{
			if (_catalogue == null)
			{
				_catalogue = FTM.Data.TreeDb.ReadText("places.txt").Split('\n').Select(l => l.Trim()).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).Select(p => new Entry
				{
					Code = int.Parse(p[0]),
					Name = p[1],
					Parent = p.Length > 2 && p[2].Length > 0 ? int.Parse(p[2]) : 0,
					Lat = p.Length > 3 && p[3].Length > 0 ? double.Parse(p[3], CultureInfo.InvariantCulture) : (double?)null,
					Lon = p.Length > 4 && p[4].Length > 0 ? double.Parse(p[4], CultureInfo.InvariantCulture) : (double?)null
				}).ToList();
			}
		}

		public bool Initialized => _catalogue != null;

		private IEnumerable<Entry> Entries => _catalogue ?? Enumerable.Empty<Entry>();

		private static PlaceName ToName(Entry e) => new PlaceName(e.Name) { Code = e.Code, Latitude = e.Lat, Longitude = e.Lon };

		private static string Normalize(string text) => string.Join(",", (text ?? "").Split(',').Select(p => p.Trim().ToLowerInvariant()).Where(p => p.Length > 0));

		/// <summary>The catalogue entry with this name (the home country may be left out), else the text as an unmatched place (Code 0).</summary>
		public PlaceMatch FindMatch(string text)
		{
			string wanted = Normalize(text);
			Entry e = Entries.FirstOrDefault(x => Normalize(x.Name) == wanted)
				?? (HomeCountry != null ? Entries.FirstOrDefault(x => Normalize(x.Name) == wanted + "," + HomeCountry.Trim().ToLowerInvariant()) : null);
			return new PlaceMatch(e != null ? ToName(e) : new PlaceName(text));
		}

		/// <summary>Catalogue places whose name starts with the text.</summary>
		public List<PlaceName> FindPlaces(string text)
		{
			string wanted = Normalize(text);
			return Entries.Where(x => Normalize(x.Name).StartsWith(wanted)).Select(ToName).ToList();
		}

		/// <summary>Places directly inside the parent whose own name matches the pattern ('*' matches any ending).</summary>
		public List<PlaceMatch> FindPlacesWithinParent(string pattern, int parentCode)
		{
			string p = (pattern ?? "").Trim().ToLowerInvariant();
			bool prefix = p.EndsWith("*");
			p = p.TrimEnd('*');
			return Entries.Where(x => x.Parent == parentCode).Where(x =>
			{
				string own = x.Name.Split(',')[0].Trim().ToLowerInvariant();
				return prefix ? own.StartsWith(p) : own == p;
			}).Select(x => new PlaceMatch(ToName(x))).ToList();
		}

		public int GetParentId(int code) => Entries.FirstOrDefault(x => x.Code == code)?.Parent ?? 0;

		public bool GetCoordinates(int code, out float? latitude, out float? longitude)
		{
			Entry e = Entries.FirstOrDefault(x => x.Code == code);
			latitude = (float?)e?.Lat;
			longitude = (float?)e?.Lon;
			return latitude != null && longitude != null;
		}

		/// <summary>The catalogue place of the text, if there is one (a place not in the tree: no ID).</summary>
		public bool TryParsePlace(string text, out IPlace place)
		{
			var name = (PlaceName)FindMatch(text).Name;
			place = name.Code > 0 ? new CataloguePlace(name) : null;
			return place != null;
		}

		private class CataloguePlace : Place
		{
			private PlaceName _name;

			public CataloguePlace(PlaceName name) { _name = name; }

			public override PlaceID ID => PlaceID.None;
			public override IPlaceName Name { get => _name; set => _name = (PlaceName)value; }
			public override string DisplayName { get => _name.ToString(); set => _name = new PlaceName(value); }
			public override double? Latitude => _name.Latitude * Math.PI / 180;
			public override double? Longitude => _name.Longitude * Math.PI / 180;
		}
	}
}

namespace MyFamily.Shared
{
	/// <summary>A place of the tree.</summary>
	public abstract class Place : IPlace
	{
		public abstract PlaceID ID { get; }
		public abstract IPlaceName Name { get; set; }
		public abstract string DisplayName { get; set; }
		/// <summary>In radians (the tree and the catalogue keep degrees).</summary>
		public abstract double? Latitude { get; }
		public abstract double? Longitude { get; }
	}
}
