/*
 * Reads the within-year ordinal of an MM-YYYY period, e.g. "03-2020" gives 3.
 */
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.FinancialPeriods
{
    public class GetFinancialPeriodOrdinalWithinYearService : IGetFinancialPeriodOrdinalWithinYear
    {
        private readonly IFinancialPeriodFormatValidator _financialPeriodFormatValidator;

        public GetFinancialPeriodOrdinalWithinYearService(IFinancialPeriodFormatValidator financialPeriodFormatValidator)
        {
            _financialPeriodFormatValidator = financialPeriodFormatValidator;
        }

        public int GetFinancialPeriodOrdinalWithinYear(string financialPeriod)
        {
            // Validation first ensures positions 0–1 are digits, so int.Parse cannot fail on this
            // input; the leading zero is simply dropped.
            _financialPeriodFormatValidator.EnsureFormatIs(financialPeriod, FinancialPeriodFormat.OrdinalDashYear);
            return int.Parse(financialPeriod.SubstringBetweenInclusive(0, 1));
        }
    }
}
