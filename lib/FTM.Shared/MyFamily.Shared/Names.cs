using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	[Flags]
	public enum NameParseErrorType
	{
		None = 0,
		EmptyName = 1,
		TextInQuotes = 2,
		TitleInName = 4,
		ParenthesesError = 8,
		BracketsError = 16,
		ReplacesSemicolon = 32
	}

	public class NameParseError
	{
		public NameParseError(NameParseErrorType reason, string originalNameParsed)
		{
			Reason = reason;
			OriginalNameParsed = originalNameParsed;
		}

		public NameParseErrorType Reason { get; }
		public string OriginalNameParsed { get; }

		/// <summary>The name as far as it was parsed.</summary>
		public IPersonName ParsedName { get; set; }
	}

	public class NameParseEventArgs : EventArgs
	{
		public NameParseEventArgs(NameParseError error) { Error = error; }

		public NameParseError Error { get; }
	}

	public class NameParseException : Exception
	{
		public NameParseException(NameParseError error) : base(error.Reason.ToString()) { Error = error; }

		public NameParseError Error { get; }
	}

	/// <summary>A person's name: given names, family name, suffix. Text form "Given /Family/ Suffix".</summary>
	public class PersonName : IPersonName
	{
		public PersonName(string givenName, string familyName, string nameSuffix)
		{
			GivenName = givenName ?? "";
			FamilyName = familyName ?? "";
			NameSuffix = nameSuffix ?? "";
		}

		/// <summary>Parses "Given /Family/ Suffix" or "Given Family".</summary>
		public PersonName(string text)
		{
			var name = NameAuthority.Split(text ?? "");
			GivenName = name.GivenName;
			FamilyName = name.FamilyName;
			NameSuffix = name.NameSuffix;
		}

		public string GivenName { get; }
		public string FamilyName { get; }
		public string NameSuffix { get; }
		public string Text => ToString("R");
		public string FullName => ToString("G");

		public static bool IsEmptyOrUnknown(IPersonName name)
			=> name == null || (string.IsNullOrWhiteSpace(name.GivenName) && string.IsNullOrWhiteSpace(name.FamilyName));

		/// <summary>A name as text: blank, or a name with neither given nor family name.</summary>
		public static bool IsEmptyOrUnknown(string name)
			=> string.IsNullOrWhiteSpace(name) || IsEmptyOrUnknown(new PersonName(name));

		/// <summary>"R": the stored form "Given /Family/ Suffix"; "L" (or "LFM"): "Family, Given"; otherwise "Given Family Suffix".</summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (formatProvider?.GetFormat(typeof(PersonNameFormatInfo)) is PersonNameFormatInfo info)
				return info.Format(format, this, formatProvider);
			switch (format)
			{
				case "R":
					return Join(GivenName, FamilyName.Length > 0 ? "/" + FamilyName + "/" : "", NameSuffix);
				case "L":
				case "LFM":
				case "ls":
					return FamilyName.Length > 0 ? FamilyName + ", " + Join(GivenName, NameSuffix) : Join(GivenName, NameSuffix);
				case "S":
					return FamilyName;
				case "g":
					return GivenName;
				default:
					return Join(GivenName, FamilyName, NameSuffix);
			}
		}

		public string ToString(string format) => ToString(format, null);
		public override string ToString() => ToString("G", null);

		private static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
	}

	/// <summary>
	/// Formats person names: a name written with a format info (name.ToString(info)) is formatted by
	/// InnerFormat; a derived info (a compressed name...) overrides it. Results are kept under the
	/// key GetCacheKey gives (none by default).
	/// </summary>
	public class PersonNameFormatInfo : IFormatProvider, ICustomFormatter
	{
		public static readonly PersonNameFormatInfo Default = new PersonNameFormatInfo();

		private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();

		public virtual object GetFormat(Type formatType) => formatType == typeof(PersonNameFormatInfo) || formatType == typeof(ICustomFormatter) ? this : null;

		/// <summary>Formats a name, or a person by its name.</summary>
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (arg is IPerson person)
				arg = person.Name;
			string key = GetCacheKey(arg);
			if (key == null)
				return InnerFormat(format, arg, this);
			key = format + "|" + key;
			if (!_cache.TryGetValue(key, out string text))
				_cache[key] = text = InnerFormat(format, arg, this);
			return text;
		}

		protected virtual string GetCacheKey(object obj) => null;

		protected virtual string InnerFormat(string format, object arg, IFormatProvider formatProvider)
			=> ((IFormattableEx)arg).ToString(format);

		protected static string CollapseWhitespace(string text)
			=> string.Join(" ", (text ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
	}

	public static class PersonNameFormatInfoExtensions
	{
		/// <summary>The name as the given name format writes it.</summary>
		public static string ToString(this IFormattableEx value, PersonNameFormatInfo formatInfo)
			=> formatInfo.Format(null, value, formatInfo);
	}

	public class PersonFormatInfo : IFormatProvider
	{
		public static readonly PersonFormatInfo Default = new PersonFormatInfo();

		public object GetFormat(Type formatType) => formatType == typeof(PersonFormatInfo) ? this : null;
	}

	public static class SexFormatInfo
	{
		public static string Format(Sex sex) => sex.ToString();
	}

	public static class SexExtensions
	{
		public static Sex Reverse(Sex sex) => sex == Sex.Male ? Sex.Female : sex == Sex.Female ? Sex.Male : Sex.Unknown;

		/// <summary>The Sex value of its stored number ("1" Male, "2" Female); Unknown for anything else.</summary>
		public static Sex TranslateSex(this string sex)
			=> int.TryParse(sex, out int value) && Enum.IsDefined(typeof(Sex), value) ? (Sex)value : Sex.Unknown;
	}

	/// <summary>Splits a typed name into given names, family name and suffix.</summary>
	public class NameAuthority
	{
		private static readonly string[] _suffixes = { "jr", "sr", "ii", "iii", "iv" };
		private static readonly string[] _titles = { "mr", "mrs", "dr", "rev", "sir" };

		public event EventHandler<NameParseEventArgs> ParseFailure;

		/// <summary>
		/// "John /Smith/ Jr" as stored, or "John Smith Jr" (the last word before a suffix is the family name).
		/// An empty name, text in quotes, a title, or unbalanced brackets raise ParseFailure; the name is still returned.
		/// </summary>
		public IPersonName ParseName(string text)
		{
			text = (text ?? "").Trim();
			NameParseErrorType reason = NameParseErrorType.None;
			if (text.Length == 0)
				reason |= NameParseErrorType.EmptyName;
			if (text.Contains("\""))
				reason |= NameParseErrorType.TextInQuotes;
			if (text.Count(c => c == '(') != text.Count(c => c == ')'))
				reason |= NameParseErrorType.ParenthesesError;
			if (text.Count(c => c == '[') != text.Count(c => c == ']'))
				reason |= NameParseErrorType.BracketsError;
			if (text.Contains(";"))
			{
				reason |= NameParseErrorType.ReplacesSemicolon;
				text = text.Replace(";", ",");
			}
			var name = Split(text);
			if (name.GivenName.Split(' ').Any(w => _titles.Contains(w.TrimEnd('.').ToLowerInvariant())))
				reason |= NameParseErrorType.TitleInName;
			if (reason != NameParseErrorType.None)
				ParseFailure?.Invoke(this, new NameParseEventArgs(new NameParseError(reason, text) { ParsedName = name }));
			return name;
		}

		internal static PersonName Split(string text)
		{
			int first = text.IndexOf('/');
			int last = text.LastIndexOf('/');
			if (first >= 0 && last > first)
				return new PersonName(text.Substring(0, first).Trim(), text.Substring(first + 1, last - first - 1).Trim(), text.Substring(last + 1).Trim());
			var words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			string suffix = "";
			if (words.Count > 2 && _suffixes.Contains(words[words.Count - 1].TrimEnd('.').ToLowerInvariant()))
			{
				suffix = words[words.Count - 1];
				words.RemoveAt(words.Count - 1);
			}
			if (words.Count < 2)
				return new PersonName(string.Join(" ", words), "", suffix);
			return new PersonName(string.Join(" ", words.Take(words.Count - 1)), words[words.Count - 1], suffix);
		}
	}

	public static class StringExtensions
	{
		public static string ToProper(this string text)
			=> string.IsNullOrEmpty(text) ? text : System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
	}
}
