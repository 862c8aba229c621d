/*
 * Orders financial period strings chronologically by year first, then by position within the year,
 * using the injected year and ordinal readers. Both readers validate the MM-YYYY form, so every
 * string compared must be in that form.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.FinancialPeriods
{
    public class FinancialPeriodComparer : IFinancialPeriodComparer, IComparer<string>
    {
        private readonly IGetFinancialPeriodYear _getFinancialPeriodYear;
        private readonly IGetFinancialPeriodOrdinalWithinYear _getFinancialPeriodOrdinalWithinYear;

        public FinancialPeriodComparer(IGetFinancialPeriodYear getFinancialPeriodYear,
            IGetFinancialPeriodOrdinalWithinYear getFinancialPeriodOrdinalWithinYear)
        {
            _getFinancialPeriodYear = getFinancialPeriodYear;
            _getFinancialPeriodOrdinalWithinYear = getFinancialPeriodOrdinalWithinYear;
        }

        /// <summary>
        /// Year decides first: comparing "03-2020" with "12-2019" gives 2020 vs 2019, positive.
        /// Only on equal years does the ordinal decide, so "03-2020" vs "11-2020" gives 3 vs 11,
        /// negative.
        /// </summary>
        public int Compare(string firstFinancialPeriod, string secondFinancialPeriod)
        {
            var yearComparison = _getFinancialPeriodYear.GetFinancialPeriodYear(firstFinancialPeriod)
                .CompareTo(_getFinancialPeriodYear.GetFinancialPeriodYear(secondFinancialPeriod));
            if (yearComparison != 0)
                return yearComparison;

            return _getFinancialPeriodOrdinalWithinYear.GetFinancialPeriodOrdinalWithinYear(firstFinancialPeriod)
                .CompareTo(_getFinancialPeriodOrdinalWithinYear
                    .GetFinancialPeriodOrdinalWithinYear(secondFinancialPeriod));
        }
    }
}
