/*
 * Reads the year of an MM-YYYY period, e.g. "03-2020" gives 2020.
 */
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.FinancialPeriods
{
    public class GetFinancialPeriodYearService : IGetFinancialPeriodYear
    {
        private readonly IFinancialPeriodFormatValidator _financialPeriodFormatValidator;

        public GetFinancialPeriodYearService(IFinancialPeriodFormatValidator financialPeriodFormatValidator)
        {
            _financialPeriodFormatValidator = financialPeriodFormatValidator;
        }

        public int GetFinancialPeriodYear(string financialPeriod)
        {
            // After validation, positions 3–6 are the four digits following the dash, so int.Parse
            // receives only digits.
            _financialPeriodFormatValidator.EnsureFormatIs(financialPeriod, FinancialPeriodFormat.OrdinalDashYear);
            return int.Parse(financialPeriod.SubstringBetweenInclusive(3, 6));
        }
    }
}
