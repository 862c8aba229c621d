/*
 * String helpers for slashes, brackets and quotes, case-insensitive literal replacement,
 * conditional appending, parsing a trailing number or an int, and cutting a function call and its
 * argument text out of a longer string by matching parentheses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Talbevia.Reports.Core.Util
{
    public static class StringExtensions
    {
        public static string EnsureTrailingSlash(this string input)
        {
            // Adds "/" only when missing: a gives a/, a/ stays.
            return input
                .AppendIf(!input.EndsWith("/"), "/");
        }

        /// <summary>
        /// Removes one trailing "/", if there is one; "/a/" gives "/a" and "/" gives "".
        /// </summary>
        public static string RemoveTrailingSlash(this string input)
        {
            return input.EndsWith("/") ? input.Substring(0, input.Length - 1) : input;
        }

        public static string ReplaceCaseInsensitive(this string input, string search, string replacement)
        {
            // Escape makes search literal and doubling $ keeps replacement literal: replacing foo
            // with $1 in "Foo foo" gives "$1 $1".
            return Regex.Replace(input, Regex.Escape(search), replacement.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        public static string RemoveAllOccurrencesOf(this string text, char value)
        {
            return text.Replace($"{value}", "");
        }

        public static bool ContainsOneOf(this string text, IEnumerable<string> others)
        {
            // Ordinal substring test per candidate; no candidates gives false, and an empty
            // candidate always matches.
            return others.Any(x => text.Contains(x));
        }

        public static string WrapInBrackets(this string text)
        {
            return $"({text})";
        }

        public static int? GetNumberAtEnd(this string text)
        {
            // Matches only when all digits form one run at the end: Item12 gives 12, A1B2 and 12a
            // give null; a run too large for int makes int.Parse throw.
            var match = Regex.Match(text, @"^\D*(\d+)$");

            return match.Success ? 
                (int?)int.Parse(match.Groups[1].Value) : 
                null;
        }

        public static string RemoveSquareBracketsIfNeeded(this string text)
        {
            // Strips one pair only when both ends are brackets: [x] gives x, [] gives an empty
            // string, [x stays.
            if (!text.StartsWith("[") || !text.EndsWith("]"))
            {
                return text;
            }

            return text.Substring(1, text.Length - 2);
        }

        public static string UnquoteIfNeeded(this string text)
        {
            // Trim strips every leading and trailing double quote, paired or not, so ""a" and "a
            // both give a.
            return text.Trim('"');
        }

        public static string TrimAndNullifyIfEmpty(this string textOrNull)
        {
            // Null, empty and whitespace-only text become null; anything else is trimmed.
            if (string.IsNullOrWhiteSpace(textOrNull))
            {
                return null; 
            }

            return textOrNull?.Trim();
        }

        public static string Format(this string text, params object[] args)
        {
            return string.Format(text, args);
        }

        public static bool IsMatch(this string text, string regex, RegexOptions regexOptions = RegexOptions.None)
        {
            return Regex.IsMatch(text, regex, regexOptions);
        }

        public static string PrependIf(this string text, bool condition, string head)
        {
            return condition ? (head + text) : text;
        }

        public static string AppendIf(this string text, bool condition, string tail)
        {
            return condition ? (text + tail) : text;
        }

        public static string AppendIfBothNotWhitespace(this string text, string tail)
        {
            // Whitespace text is dropped for tail, or "" when tail is null: ("  ", x) gives x, (a,
            // " ") gives a, (a, b) gives ab.
            if (string.IsNullOrWhiteSpace(text))
            {
                return tail ?? string.Empty;
            }

            return text.AppendIf(!string.IsNullOrWhiteSpace(tail), tail);
        }

        public static string AppendThroughSeparatorIfBothNotWhitespace(this string text, string tail, string separator)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                // Same rules, but a kept tail gets the separator first: (a, b, ", ") gives "a, b"
                // and ("", b, ", ") gives b.
                return tail ?? string.Empty;
            }

            return text.AppendIf(!string.IsNullOrWhiteSpace(tail), separator + tail);
        }

        public static string EnquoteIn(this string text, char character)
        {
            return $"{character}{text}{character}";
        }

        public static string ToDoubleQuoted(this string text)
        {
            return text.EnquoteIn('"');
        }

        /// <summary>
        /// Doubles every double quote, as Excel formulas expect inside a quoted string literal.
        /// </summary>
        public static string EscapeDoubleQuotesForExcel(this string text)
        {
            return text.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Parses with the invariant culture; text that is not an integer throws.
        /// </summary>
        public static int ParseAsInt(this string text)
        {
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -12 "
            // parses to -12.
            return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static string SubstringBetweenInclusive(this string text, int startingIndex, int endingIndex)
        {
            return text.Substring(startingIndex, endingIndex - startingIndex + 1);
        }

        public static string RemovePostfixStartingWith(this string text, string postfixBeginningCharacters)
        {
            // Cuts at the first occurrence with the culture-sensitive IndexOf(string): a.b.c with
            // "." gives a; an empty postfix is found at 0 and gives "".
            var postfixStartIndex = text.IndexOf(postfixBeginningCharacters);
            if (postfixStartIndex < 0)
            {
                return text;
            }

            return text.Substring(0, postfixStartIndex);
        }

        /// <summary>
        /// Scans from functionCallStartingIndex to the first "(" and on to the ")" that brings
        /// nesting back to zero, returning the call text through that ")" and the text between the
        /// outer parentheses.
        /// </summary>
        public static (string functionCallSubstringText, string innerFunctionCallSubstringText) ParseFunctionCall(this string text, int functionCallStartingIndex)
        {
            var i = functionCallStartingIndex;
            var parenthesesBalance = 0;
            int? openingBracketIndex = null;

            for (;i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '(':
                        parenthesesBalance++;
                        if (!openingBracketIndex.HasValue)
                        {
                            // Only the first "(" sets the argument start, so nested calls keep the
                            // outer one.
                            openingBracketIndex = i + 1;
                        }
                        break;
                    case ')':
                        parenthesesBalance--;
                        break;
                }

                // Breaking here leaves i on the matching ")", so i equals text.Length only if the
                // scan ran off the end.
                if (openingBracketIndex.HasValue && parenthesesBalance == 0)
                {
                    break;
                }
            }

            if (i == text.Length && parenthesesBalance != 0)
            {
                throw new ArgumentException($"The parentheses are not balanced in the function call substring starting at index {functionCallStartingIndex}.", nameof(text));
            }

            // A text with no "(" after the start index ends the scan at text.Length with balance 0
            // and lands here.
            if (!openingBracketIndex.HasValue)
            {
                throw new ArgumentException($"No opening bracket found in the function call substring starting at index {functionCallStartingIndex}.", nameof(text));
            }

            var closingBracketIndex = i;
            var closingBracketEndingIndex = closingBracketIndex - 1;

            // Trace for x=SUM(A(1),2)+1 from index 2: "(" at 5 sets start 6, the ")" at 12 closes
            // it, giving SUM(A(1),2) and A(1),2; f() from 0 gives f() and an empty inner text.
            return (text.SubstringBetweenInclusive(functionCallStartingIndex, closingBracketIndex), text.SubstringBetweenInclusive(openingBracketIndex.Value, closingBracketEndingIndex));
        }
    }
}
