/*
 * Classifies a cell value as text holding a whole number, a two-digit, dash, four-digit pattern,
 * or a formula starting with "=". Non-string values return false.
 */
using System;
using System.Numerics;
using System.Text.RegularExpressions;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    static class Extensions
    {
        public static bool IsNumberOrPeriodStoredAsTextOrFormulaText(this object rangeValue)
        {
            var text = rangeValue as string;
            return text != null && (IsNumber(text) || text.IsPeriodStoredAsText() || text.IsFormulaText());
        }

        static bool IsNumber(string text)
        {
            // BigInteger accepts integers of any length but no decimals, so "12345678901234567890"
            // matches and "1.5" does not.
            return BigInteger.TryParse(text, out _);
        }

        static bool IsPeriodStoredAsText(this string text)
        {
            return text.IsFourDigitMonthStoredAsText();
        }

        static bool IsFourDigitMonthStoredAsText(this string text)
        {
            // "12-3456" matches, while "1-3456" and "12-34" do not.
            return Regex.IsMatch(text, @"^\d\d-\d\d\d\d$");
        }

        static bool IsFormulaText(this string text)
        {
            return text.StartsWith("=");
        }
    }
}
