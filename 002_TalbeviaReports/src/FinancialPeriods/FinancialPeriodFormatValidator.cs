/*
 * Checks that a financial period string matches one of three layouts, picking a precompiled regex
 * by the requested format and throwing an ArgumentException with a localized message naming the
 * expected layout when it does not match. Unknown format values fail before any matching is tried.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.FinancialPeriods
{
    public class FinancialPeriodFormatValidator : IFinancialPeriodFormatValidator
    {
        /// <summary>
        /// The OrdinalYear and YearOrdinal patterns are identical and accept any six digits, so
        /// these checks test length and digits only, not which part is the year.
        /// </summary>
        private static readonly Regex _ordinalYearRegex
            = new Regex("^\\d{6}$", RegexOptions.Compiled);

        private static readonly Regex _yearOrdinalRegex
            = new Regex("^\\d{6}$", RegexOptions.Compiled);

        /// <summary>
        /// Two digits, a dash, four digits, e.g. "03-2020"; anchors reject leading or trailing
        /// text.
        /// </summary>
        private static readonly Regex _ordinalDashYearRegex
            = new Regex(@"^\d{2}-\d{4}$", RegexOptions.Compiled);

        /// <summary>
        /// Supplies only the human-readable layout shown in the error message; it needs an entry
        /// for every format the switch accepts, or building the message would throw.
        /// </summary>
        private static readonly Dictionary<FinancialPeriodFormat, string> _expectedHumanReadableFormats
            = new Dictionary<FinancialPeriodFormat, string>
            {
                {FinancialPeriodFormat.OrdinalDashYear, "MM-YYYY"},
                {FinancialPeriodFormat.OrdinalYear, "MMYYYY"},
                {FinancialPeriodFormat.YearOrdinal, "YYYYMM"}
            };

        public void EnsureFormatIs(string financialPeriod, FinancialPeriodFormat financialPeriodFormat)
        {
            Regex regex;
            switch (financialPeriodFormat)
            {
                case FinancialPeriodFormat.OrdinalDashYear:
                    regex = _ordinalDashYearRegex;
                    break;
                case FinancialPeriodFormat.OrdinalYear:
                    regex = _ordinalYearRegex;
                    break;
                case FinancialPeriodFormat.YearOrdinal:
                    regex = _yearOrdinalRegex;
                    break;
                default:
                    throw new UnexpectedEnumValueException(nameof(FinancialPeriodFormat), financialPeriodFormat);
            }

            // The message is built only on failure; the format value is already known to be one of
            // the three dictionary keys at this point.
            if (regex.IsMatch(financialPeriod) == false)
                throw new ArgumentException(string.Format(Resources.FinancialPeriodP0HasInvalidFormatExpectedFormatP1,
                    financialPeriod, _expectedHumanReadableFormats[financialPeriodFormat]));
        }
    }
}
