using System;
using System.Globalization;

namespace FTM.Data.CommandDescription.FormatInfo
{
	/// <summary>The text of a change log node (a command's description) as the log shows it.</summary>
	public class CommandNodeFormatInfo : IFormatProvider, ICustomFormatter
	{
		public static readonly CommandNodeFormatInfo Default = new CommandNodeFormatInfo();

		public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

		/// <summary>The description's text, without the spaces around it; null for no description.</summary>
		public string Format(string format, object arg, IFormatProvider formatProvider)
			=> (arg is IFormattable f ? f.ToString(format, formatProvider ?? CultureInfo.CurrentCulture) : arg?.ToString())?.Trim();
	}
}
