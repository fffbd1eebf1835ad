/*
 * Checks the brace-delimited tags in a custom fact sentence. FindMissingBrackets scans the
 * characters once, tracking the latest unmatched brace, and returns the word around the first
 * unbalanced brace. FindUnknownTags takes each {...} span and keeps those that IsSupportedTag
 * cannot match to any DataTag in TokenExpressions.Tokens. The methods share no state and can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using FTM.Shared;
using FTM.Shared.PersonFormatUtilities;

namespace FTM.UI.Common
{
    public class CustomFactSentenceInputErrorChecker
    {
        public static string FindMissingBrackets(string input)
        {
            string returnString = string.Empty;
            int firstOpenPosition = -1;
            int firstClosePosition = -1;

            // Stops at the first unbalanced brace; input must not be null.
            for (int n = 0; n < input.Length; n++)
            {
                char c = input[n];

                if (c == '{')
                {
                    // A second '{' before any '}' counts as a fault. For example, "{a b {c}"
                    // yields the first word of "{a b ", which is "{a".
                    if (firstOpenPosition >= 0)
                    {
                        returnString = input.Substring(firstOpenPosition, n - firstOpenPosition).Split(' ').First();
                        break;
                    }

                    firstOpenPosition = n;
                    firstClosePosition = -1;
                }
                else if (c == '}')
                {
                    // A '}' with no pending '{' counts as a fault. The span starts just after the
                    // previous '}', or at index 0 if there was none, so "{a} b}" takes " b}" and
                    // returns "b}".
                    if (firstClosePosition > 0 || firstOpenPosition < 0)
                    {
                        returnString = input.Substring(firstClosePosition + 1, n - firstClosePosition).Split(' ').Last();
                        break;
                    }

                    firstClosePosition = n;
                    firstOpenPosition = -1;
                }
            }

            // A '{' that is never closed returns everything from it, so "x {name" gives "{name".
            if (firstOpenPosition >= 0 && string.IsNullOrEmpty(returnString))
            {
                returnString = input.Substring(firstOpenPosition, input.Length - firstOpenPosition);
            }

            // The result is empty when every brace is balanced.
            return returnString.Trim();
        }

        public static IEnumerable <string> FindUnknownTags(string input)
        {
            List<string> unknownTags = new List<string>();

            var matches = Regex.Matches(input, @"{[^}]*}", RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                if (!IsSupportedTag(match.Value))
                {
                    unknownTags.Add(match.Value);
                }
            }
            // A tag that appears twice is listed twice.
            return unknownTags;
        }

        private static bool IsSupportedTag(string testString)
        {
            bool returnValue = false;

            foreach (CustomSentenceFactToken token in TokenExpressions.Tokens)
            {
                // The comparison ignores case, and the match text still includes its braces.
                if (token.DataTag.ToUpper() == testString.ToUpper())
                {
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }
    }
}
