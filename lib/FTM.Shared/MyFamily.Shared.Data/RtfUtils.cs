using System;
using System.Text;

namespace MyFamily.Shared.Data
{
	/// <summary>Notes, tasks and citation fields may hold RTF; the lists and the spell checker show plain text.</summary>
	public static class RtfUtils
	{
		// Groups whose text is not part of the document.
		private static readonly string[] SkippedDestinations = { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "listtable", "listoverridetable", "generator" };

		/// <summary>
		/// The plain text of RTF. Text that is not RTF is given back as it is, unless prependRTF says it is an
		/// RTF fragment without its header. stripSubText gives one line: line breaks become spaces.
		/// </summary>
		public static string RtfToText(string rtf, bool prependRTF = false, bool stripSubText = false)
		{
			if (string.IsNullOrEmpty(rtf))
				return rtf ?? string.Empty;
			bool isRtf = rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
			string text = isRtf ? Parse(rtf) : prependRTF ? Parse(@"{\rtf1 " + rtf + "}") : rtf;
			if (stripSubText)
				text = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
			return text;
		}

		private static string Parse(string rtf)
		{
			var sb = new StringBuilder();
			var skipDepth = new System.Collections.Generic.Stack<bool>();
			bool skipping = false;
			int ucSkip = 1;
			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{')
				{
					skipDepth.Push(skipping);
					i++;
					if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*')
						skipping = true;
				}
				else if (c == '}')
				{
					skipping = skipDepth.Count > 0 && skipDepth.Pop();
					i++;
				}
				else if (c == '\\')
				{
					i++;
					if (i >= rtf.Length)
						break;
					char n = rtf[i];
					if (n == '\\' || n == '{' || n == '}')
					{
						if (!skipping)
							sb.Append(n);
						i++;
					}
					else if (n == '\'')
					{
						if (i + 2 < rtf.Length)
						{
							int code = Convert.ToInt32(rtf.Substring(i + 1, 2), 16);
							if (!skipping)
								sb.Append(Encoding.GetEncoding(1252).GetString(new[] { (byte)code }));
						}
						i += 3;
					}
					else if (char.IsLetter(n))
					{
						int start = i;
						while (i < rtf.Length && char.IsLetter(rtf[i]))
							i++;
						string word = rtf.Substring(start, i - start);
						int numStart = i;
						if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
						{
							i++;
							while (i < rtf.Length && char.IsDigit(rtf[i]))
								i++;
						}
						string num = rtf.Substring(numStart, i - numStart);
						if (i < rtf.Length && rtf[i] == ' ')
							i++;
						if (Array.IndexOf(SkippedDestinations, word) >= 0)
							skipping = true;
						else if (skipping)
							continue;
						else if (word == "par" || word == "line")
							sb.Append('\n');
						else if (word == "tab")
							sb.Append('\t');
						else if (word == "uc")
							ucSkip = int.Parse(num);
						else if (word == "u")
						{
							int code = int.Parse(num);
							sb.Append((char)(code < 0 ? code + 65536 : code));
							// The fallback characters after \uN are not text.
							for (int k = 0; k < ucSkip && i < rtf.Length; k++)
								i += rtf[i] == '\\' && i + 1 < rtf.Length && rtf[i + 1] == '\'' ? 4 : 1;
						}
					}
					else
						i++;
				}
				else if (c == '\r' || c == '\n')
					i++;
				else
				{
					if (!skipping)
						sb.Append(c);
					i++;
				}
			}
			return sb.ToString().TrimEnd('\n');
		}
	}
}
