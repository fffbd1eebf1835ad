using System;
using System.Globalization;
using System.Text.RegularExpressions;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	[Flags]
	public enum DateModifier
	{
		None = 0,
		About = 1,
		Before = 2,
		After = 4,
		Calculated = 8,
		Estimated = 16,
		OnOrAfter = After,
		OnOrBefore = Before
	}

	/// <summary>Format of a date as text: "12 Mar 1850", "Abt 1850", "Bet 1850-1860".</summary>
	public class DateFormatInfo : IFormatProvider
	{
		public static readonly DateFormatInfo Default = new DateFormatInfo();

		public object GetFormat(Type formatType) => formatType == typeof(DateFormatInfo) ? this : null;
	}

	/// <summary>Julian serial day numbers (day 0 is 1 Jan 4713 BC, Julian calendar) in the Gregorian calendar.</summary>
	public static class SerialDayNumber
	{
		public static readonly string[] WeekDays = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

		public static int FromGregorian(int year, int month, int day)
		{
			int a = (14 - month) / 12;
			int y = year + 4800 - a;
			int m = month + 12 * a - 3;
			return day + (153 * m + 2) / 5 + 365 * y + y / 4 - y / 100 + y / 400 - 32045;
		}

		public static void ToGregorian(int sdn, out int year, out int month, out int day)
		{
			int a = sdn + 32044;
			int b = (4 * a + 3) / 146097;
			int c = a - 146097 * b / 4;
			int d = (4 * c + 3) / 1461;
			int e = c - 1461 * d / 4;
			int m = (5 * e + 2) / 153;
			day = e - (153 * m + 2) / 5 + 1;
			month = m + 3 - 12 * (m / 10);
			year = 100 * b + d - 4800 + m / 10;
		}

		/// <summary>0 = Sunday, as WeekDays.</summary>
		public static int DayOfWeek(int sdn) => (sdn + 1) % 7;
	}

	/// <summary>Base of the dates: creates the right kind from encoded parts.</summary>
	public abstract class Date : IDate
	{
		public abstract int? Year { get; }
		public abstract int? Month { get; }
		public abstract int? Day { get; }
		public abstract DateModifier Modifier { get; }
		public abstract int SortValue { get; }

		public static Date CreateInstance(long encoded) => new SDNDate(encoded);

		public static Date CreateInstance(long encoded, DateModifier modifier) => new SDNDate(encoded, modifier);

		/// <summary>A single date from the first part, or a range when both parts are given.</summary>
		public static Date CreateInstance(SDNDate first, SDNDate second)
		{
			if (first == null)
				return second;
			if (second == null)
				return first;
			return new DateRange(first, second);
		}

		public static long EncodeDate(int? year, int? month, int? day) => SDNDate.Encode(year, month, day);

		public abstract string ToString(string format, IFormatProvider formatProvider);
		public string ToString(string format) => ToString(format, DateFormatInfo.Default);
		public override string ToString() => ToString(null, DateFormatInfo.Default);

		public int CompareTo(object obj) => obj is IDate other ? SortValue.CompareTo(other.SortValue) : 1;
	}

	/// <summary>A single date, whole or partial, with a modifier (Abt, Bef, Aft) and an optional double year ("1850/51").</summary>
	public class SDNDate : Date
	{
		public const int MaxYear = 9999;
		private static readonly string[] _months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
		private readonly int? _year, _month, _day;
		private readonly DateModifier _modifier;

		public SDNDate(long encoded) : this(encoded, DateModifier.None) { }

		public SDNDate(long encoded, DateModifier modifier)
		{
			int year = (int)(encoded / 10000), month = (int)(encoded / 100 % 100), day = (int)(encoded % 100);
			_year = year == 0 ? (int?)null : year;
			_month = month == 0 ? (int?)null : month;
			_day = day == 0 ? (int?)null : day;
			_modifier = modifier;
		}

		public SDNDate(int? year, int? month, int? day, DateModifier modifier = DateModifier.None)
		{
			_year = year;
			_month = month;
			_day = day;
			_modifier = modifier;
		}

		/// <summary>Packs year, month and day (each may be missing) into one number: yyyymmdd.</summary>
		public static long Encode(int? year, int? month = null, int? day = null, DateModifier modifier = DateModifier.None)
			=> (year ?? 0) * 10000L + (month ?? 0) * 100 + (day ?? 0);

		public static long Encode(DateTime date) => Encode(date.Year, date.Month, date.Day);

		public override int? Year => _year;
		public override int? Month => _month;
		public override int? Day => _day;
		public override DateModifier Modifier => _modifier;

		/// <summary>The second year of a double date ("1850/51" gives 1851), or null.</summary>
		public int? DualYear { get; set; }

		public bool IsComplete => _year.HasValue && _month.HasValue && _day.HasValue;

		/// <summary>Serial day number of the date; a missing month or day counts as the first.</summary>
		public int DayNumber => _year.HasValue ? SerialDayNumber.FromGregorian(_year.Value, _month ?? 1, _day ?? 1) : 0;

		public override int SortValue => DayNumber;

		public static SDNDate FromDayNumber(int sdn)
		{
			SerialDayNumber.ToGregorian(sdn, out int y, out int m, out int d);
			return new SDNDate(y, m, d);
		}

		public override string ToString(string format, IFormatProvider formatProvider)
		{
			string text = "";
			if (_day.HasValue)
				text += _day.Value + " ";
			if (_month.HasValue)
				text += _months[_month.Value - 1] + " ";
			if (_year.HasValue)
				text += DualYear.HasValue ? _year.Value + "/" + (DualYear.Value % 100).ToString("00") : _year.Value.ToString();
			text = text.Trim();
			if ((_modifier & DateModifier.About) != 0)
				text = "Abt " + text;
			else if ((_modifier & DateModifier.Before) != 0)
				text = "Bef " + text;
			else if ((_modifier & DateModifier.After) != 0)
				text = "Aft " + text;
			if ((_modifier & DateModifier.Calculated) != 0)
				text = "Cal " + text;
			else if ((_modifier & DateModifier.Estimated) != 0)
				text = "Est " + text;
			return text;
		}
	}

	/// <summary>"Bet 1850-1860" or "From 1850 to 1860".</summary>
	public class DateRange : Date, IRange<IDate>
	{
		private readonly SDNDate _start, _end;

		public DateRange(SDNDate start, SDNDate end)
		{
			_start = start;
			_end = end;
		}

		public IDate Start => _start;
		public IDate End => _end;
		public override int? Year => _start.Year;
		public override int? Month => _start.Month;
		public override int? Day => _start.Day;
		public override DateModifier Modifier => _start.Modifier;
		public override int SortValue => _start.SortValue;

		public override string ToString(string format, IFormatProvider formatProvider)
			=> "Bet " + _start.ToString(format, formatProvider) + "-" + _end.ToString(format, formatProvider);
	}

	/// <summary>Why a text is not a date, and how bad that is.</summary>
	public class DateParseError
	{
		public enum SeverityLevel
		{
			Warning,
			Error
		}

		public DateParseError(SeverityLevel severity, string message)
		{
			Severity = severity;
			Message = message;
		}

		public SeverityLevel Severity { get; }
		public string Message { get; }
	}

	public class DateParseEventArgs : EventArgs
	{
		public DateParseEventArgs(DateParseError error) { Error = error; }

		public DateParseError Error { get; }
	}

	/// <summary>Thrown by ParseDate. With a Warning the parts still give a date (a double date gives both years).</summary>
	public class DateParseException : Exception
	{
		public DateParseException(DateParseError error, SDNDate first = null, SDNDate second = null) : base(error.Message)
		{
			Error = error;
			FirstDate = first;
			SecondDate = second;
		}

		public DateParseError Error { get; }
		public SDNDate FirstDate { get; }
		public SDNDate SecondDate { get; }
	}

	/// <summary>Reads dates as people write them.</summary>
	public class DateAuthority
	{
		private static readonly string[] _monthNames = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };
		private static readonly Regex _range = new Regex(@"^(?:bet(?:ween)?\.?|from)\s+(.+?)\s*(?:-|and|to)\s*(.+)$", RegexOptions.IgnoreCase);
		private static readonly Regex _dual = new Regex(@"^(.*?)(\d{3,4})/(\d{1,2})$");

		public event EventHandler<DateParseEventArgs> ParseFailure;

		/// <summary>
		/// Parses "12 Mar 1850", "Mar 1850", "1850", "12/3/1850" (day first), "Abt 1850", "Bef 1850", "Aft 1850",
		/// "Bet 1850-1860", "From 1850 to 1860" and the double date "1850/51". A double date throws a
		/// Warning that carries both years; text that is no date throws an Error.
		/// </summary>
		public IDate ParseDate(string text)
		{
			text = (text ?? "").Trim();
			if (text.Length == 0)
				return null;
			Match range = _range.Match(text);
			if (range.Success)
				return new DateRange(ParseSingle(range.Groups[1].Value), ParseSingle(range.Groups[2].Value));
			Match dual = _dual.Match(text);
			if (dual.Success)
			{
				SDNDate first = ParseSingle(dual.Groups[1].Value + dual.Groups[2].Value);
				int firstYear = first.Year.Value;
				int century = firstYear - firstYear % (dual.Groups[3].Value.Length == 1 ? 10 : 100);
				int secondYear = century + int.Parse(dual.Groups[3].Value);
				if (secondYear != firstYear + 1)
					throw Fail(DateParseError.SeverityLevel.Error, "The years of a double date must follow each other: " + text);
				var second = new SDNDate(secondYear, first.Month, first.Day, first.Modifier);
				var error = new DateParseError(DateParseError.SeverityLevel.Warning, "Double date: " + text);
				ParseFailure?.Invoke(this, new DateParseEventArgs(error));
				throw new DateParseException(error, first, second);
			}
			return ParseSingle(text);
		}

		private SDNDate ParseSingle(string text)
		{
			string[] words = text.Trim().ToLowerInvariant().Replace(",", " ").Replace(".", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			DateModifier modifier = DateModifier.None;
			int i = 0;
			for (; i < words.Length; i++)
			{
				string w = words[i];
				if (w == "abt" || w == "about" || w == "ca" || w == "circa" || w == "c")
					modifier |= DateModifier.About;
				else if (w == "bef" || w == "before")
					modifier |= DateModifier.Before;
				else if (w == "aft" || w == "after")
					modifier |= DateModifier.After;
				else if (w == "cal" || w == "calculated")
					modifier |= DateModifier.Calculated;
				else if (w == "est" || w == "estimated")
					modifier |= DateModifier.Estimated;
				else
					break;
			}
			int? year = null, month = null, day = null;
			var numbers = new System.Collections.Generic.List<int>();
			for (; i < words.Length; i++)
			{
				string w = words[i];
				int monthIndex = Array.FindIndex(_monthNames, m => w.StartsWith(m));
				if (monthIndex >= 0 && !month.HasValue)
					month = monthIndex + 1;
				else if (w.Contains("/") || w.Contains("-"))
				{
					foreach (string part in w.Split('/', '-'))
						numbers.Add(ParseNumber(part, text));
				}
				else
					numbers.Add(ParseNumber(w, text));
			}
			if (numbers.Count == 3)
			{
				// day first: 12/3/1850
				day = numbers[0];
				month = numbers[1];
				year = numbers[2];
			}
			else if (numbers.Count == 2 && month.HasValue)
			{
				day = numbers[0];
				year = numbers[1];
			}
			else if (numbers.Count == 1)
				year = numbers[0];
			else
				throw Fail(DateParseError.SeverityLevel.Error, "Not a date: " + text);
			if (year < 1 || year > SDNDate.MaxYear || month < 1 || month > 12 || day < 1 || (day.HasValue && day > DateTime.DaysInMonth(year.Value, month ?? 1)))
				throw Fail(DateParseError.SeverityLevel.Error, "Not a date: " + text);
			return new SDNDate(year, month, day, modifier);
		}

		private int ParseNumber(string word, string text)
		{
			if (!int.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out int n))
				throw Fail(DateParseError.SeverityLevel.Error, "Not a date: " + text);
			return n;
		}

		private DateParseException Fail(DateParseError.SeverityLevel severity, string message)
		{
			var error = new DateParseError(severity, message);
			ParseFailure?.Invoke(this, new DateParseEventArgs(error));
			return new DateParseException(error);
		}
	}

	/// <summary>The span between two dates in years, months and days, counted as a person counts it.</summary>
	public class Age
	{
		private SDNDate _start, _end;

		public Age(SDNDate start, SDNDate end)
		{
			_start = start;
			_end = end;
			Compute();
		}

		/// <summary>From a date to today.</summary>
		public Age(SDNDate start) : this(start, new SDNDate(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day)) { }

		public int Years { get; private set; }
		public int Months { get; private set; }
		public int Days { get; private set; }
		public int InDays => _end.DayNumber - _start.DayNumber;
		public int StartDateAsSDN => _start.DayNumber;
		public int EndDateAsSDN => _end.DayNumber;
		public string StartDateAsString => _start.ToString();
		public string EndDateAsString => _end.ToString();

		/// <summary>The end becomes start + the span.</summary>
		public void Add(int years, int months, int days)
		{
			_end = Shift(_start, years, months, days);
			Compute();
		}

		/// <summary>The given date is the end; the start becomes end - the span.</summary>
		public void Subtract(int years, int months, int days)
		{
			_end = _start;
			_start = Shift(_end, -years, -months, -days);
			Compute();
		}

		private static SDNDate Shift(SDNDate date, int years, int months, int days)
		{
			var dt = new DateTime(date.Year.Value, date.Month ?? 1, date.Day ?? 1).AddYears(years).AddMonths(months).AddDays(days);
			return new SDNDate(dt.Year, dt.Month, dt.Day);
		}

		private void Compute()
		{
			int y1 = _start.Year.Value, m1 = _start.Month ?? 1, d1 = _start.Day ?? 1;
			int y2 = _end.Year.Value, m2 = _end.Month ?? 1, d2 = _end.Day ?? 1;
			int days = d2 - d1, months = m2 - m1, years = y2 - y1;
			if (days < 0)
			{
				// borrow the days of the month before the end month, at least the start day, so that
				// 31 Jan to 1 Mar is 1 month 1 day as Add counts it (31 Jan + 1 month = 28 Feb)
				int pm = m2 == 1 ? 12 : m2 - 1, py = m2 == 1 ? y2 - 1 : y2;
				days += Math.Max(DateTime.DaysInMonth(py, pm), d1);
				months--;
			}
			if (months < 0)
			{
				months += 12;
				years--;
			}
			Years = years;
			Months = months;
			Days = days;
		}
	}
}

namespace MyFamily.Shared
{
	public static class FormattableExExtensions
	{
		/// <summary>The date as the given date format writes it.</summary>
		public static string ToString(this MyFamily.Shared.Interfaces.IFormattableEx value, DateFormatInfo formatInfo)
			=> value.ToString(null, formatInfo);
	}
}

namespace MyFamily.Shared
{
	/// <summary>A date kept as text in the tree (its written form, read back by DateAuthority).</summary>
	public static class DateEncodingExtensions
	{
		public static string EncodeDate(this IDate date) => date?.ToString();

		/// <summary>The date of the stored text; null for blank text or text that is no date.</summary>
		public static IDate DecodeDate(this string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return null;
			try
			{
				return new DateAuthority().ParseDate(text);
			}
			catch (DateParseException e)
			{
				return Date.CreateInstance(e.FirstDate, e.SecondDate);
			}
		}
	}
}
