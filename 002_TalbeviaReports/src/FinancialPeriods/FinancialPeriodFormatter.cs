/*
 * Converts a financial period string between the MMYYYY, YYYYMM and MM-YYYY layouts by slicing
 * fixed character positions and reassembling them. The input is validated against its claimed
 * layout before slicing and the result is validated against the target layout afterwards, so a
 * wrong slice or mislabelled input surfaces as an ArgumentException rather than a silently
 * malformed id.
 */
using System;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.FinancialPeriods
{
    public class FinancialPeriodFormatter : IFinancialPeriodFormatter
    {
        private readonly IFinancialPeriodFormatValidator _financialPeriodFormatValidator;
        
        public FinancialPeriodFormatter(IFinancialPeriodFormatValidator financialPeriodFormatValidator)
        {
            _financialPeriodFormatValidator = financialPeriodFormatValidator;
        }

        public string Reformat(string financialPeriod, FinancialPeriodFormat originalFormat,
            FinancialPeriodFormat newFormat)
        {
            // Validating first guarantees a known length (six or seven characters) before any
            // fixed-position slicing below.
            _financialPeriodFormatValidator.EnsureFormatIs(financialPeriod, originalFormat);
            // Same-format requests return the input unchanged, but only after it has passed
            // validation.
            if (originalFormat == newFormat)
                return financialPeriod;

            string reformattedFinancialPeriod;
            // Outer switch picks the source layout, inner switch the target; a target equal to the
            // source cannot reach an inner switch, so inner defaults catch only values outside the
            // three known formats.
            switch (originalFormat)
            {
                case FinancialPeriodFormat.OrdinalYear:
                    switch (newFormat)
                    {
                        case FinancialPeriodFormat.OrdinalDashYear:
                            // "032020" becomes "03" + "-" + "2020", giving "03-2020".
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(0, 1) + "-" + financialPeriod.SubstringBetweenInclusive(2, 5);
                            break;
                        case FinancialPeriodFormat.YearOrdinal:
                            // Year characters come first: "032020" becomes "2020" + "03", giving
                            // "202003".
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(2, 5) + financialPeriod.SubstringBetweenInclusive(0, 1);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                case FinancialPeriodFormat.YearOrdinal:
                    switch (newFormat)
                    {
                        case FinancialPeriodFormat.OrdinalDashYear:
                            // In YYYYMM the ordinal sits at positions 4–5: "202003" becomes
                            // "03-2020".
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(4, 5) + "-" + financialPeriod.SubstringBetweenInclusive(0, 3);
                            break;
                        case FinancialPeriodFormat.OrdinalYear:
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(4, 5) + financialPeriod.SubstringBetweenInclusive(0, 3);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // In MM-YYYY position 2 is the dash, so the year is taken from positions 3–6 and
                // the dash is dropped.
                case FinancialPeriodFormat.OrdinalDashYear:
                    switch (newFormat)
                    {
                        case FinancialPeriodFormat.OrdinalYear:
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(0, 1) + financialPeriod.SubstringBetweenInclusive(3, 6);
                            break;
                        case FinancialPeriodFormat.YearOrdinal:
                            // "03-2020" becomes "2020" + "03", giving "202003".
                            reformattedFinancialPeriod = financialPeriod.SubstringBetweenInclusive(3, 6) + financialPeriod.SubstringBetweenInclusive(0, 1);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Re-validation checks the assembled string against the target layout before it is
            // returned.
            _financialPeriodFormatValidator.EnsureFormatIs(reformattedFinancialPeriod, newFormat);

            return reformattedFinancialPeriod;
        }
    }
}
