using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports
{
    /// <summary>
    /// Finds financial periods of a connection by year and number or by date, and picks the GL
    /// history records a balance is read from. Period ids are returned as MM-YYYY; history records
    /// are keyed by YYYYMM, so their keys order chronologically.
    /// </summary>
    public class FinancialPeriodHelper : IFinancialPeriodHelper
    {
        private readonly ICache<string, FinPeriod> _finPeriods;
        private readonly IFinancialPeriodFormatter _financialPeriodFormatter;

        public FinancialPeriodHelper(ICache<string, FinPeriod> finPeriods, IFinancialPeriodFormatter financialPeriodFormatter)
        {
            _finPeriods = finPeriods;
            _financialPeriodFormatter = financialPeriodFormatter;
        }

        /// <summary>
        /// The period numbered periodNumber in the year, e.g. year 2024 and number 3 give "03-2024".
        /// </summary>
        public async Task<string> GetFinPeriod(int year, int? periodNumber)
        {
            if (!periodNumber.HasValue)
                throw new MissingRequiredFunctionArgumentException(Resources.FunctionArgumentPeriodNumber);

            var period = (await GetPeriodsOfYear(year)).FirstOrDefault(p => int.Parse(p.FinPeriodID.Substring(0, 2)) == periodNumber.Value);
            if (period == null)
                throw new ArgumentException(string.Format(Resources.FinancialPeriodForYearDoesNotExist, year, periodNumber));

            return ToOrdinalDashYear(period);
        }

        public async Task<int> GetPeriodCount(int year)
        {
            return (await GetPeriodsOfYear(year)).Count();
        }

        /// <summary>
        /// The period whose dates hold the date. EndDate is exclusive, so an adjustment period,
        /// whose start equals its end, never matches.
        /// </summary>
        public async Task<string> GetFinPeriodByDate(DateTime? date)
        {
            if (!date.HasValue)
                throw new MissingRequiredFunctionArgumentException(Resources.FunctionArgumentDate);

            await _finPeriods.WarmupAsync();
            var period = _finPeriods.Values.FirstOrDefault(p => p.StartDate <= date.Value && date.Value < p.EndDate);
            if (period == null)
                throw new ArgumentException(string.Format(Resources.FinancialPeriodForDateNotFound, date.Value.ToShortDateString()));

            return ToOrdinalDashYear(period);
        }

        /// <summary>
        /// The record to read a beginning balance as of fromPeriod from: the record of fromPeriod
        /// itself (its beginning balance, takeLast false), else the last record before it (its
        /// year-to-date balance, takeLast true). Accounts that start each year at zero (income,
        /// expense, year-to-date net income) take nothing from an earlier year.
        /// </summary>
        public static IEnumerable<GLHistory> GetPeriodsForBeginningBalanceAmount(string fromPeriod, IDictionary<string, GLHistory> historyForKey, bool isBalanceResetEachYear, out bool takeLast)
        {
            if (historyForKey.TryGetValue(fromPeriod, out var historyOfPeriod))
            {
                takeLast = false;
                return new[] { historyOfPeriod };
            }

            takeLast = true;
            return LastUpTo(historyForKey, fromPeriod, includeBound: false, isBalanceResetEachYear);
        }

        /// <summary>
        /// The last record up to toPeriod, whose year-to-date balance is the ending balance; for
        /// accounts that start each year at zero, only a record of toPeriod's year.
        /// </summary>
        public static IEnumerable<GLHistory> GetPeriodsForEndingBalanceAmount(string toPeriod, IDictionary<string, GLHistory> historyForKey, bool isBalanceResetEachYear)
        {
            return LastUpTo(historyForKey, toPeriod, includeBound: true, isBalanceResetEachYear);
        }

        /// <summary>
        /// The records from fromPeriod through toPeriod, both inclusive, in period order; their
        /// period-to-date amounts add up to the amount of the interval.
        /// </summary>
        public static IEnumerable<GLHistory> GetPeriodsForRegularAmount(string fromPeriod, string toPeriod, IDictionary<string, GLHistory> historyForKey)
        {
            return historyForKey
                .Where(history => string.CompareOrdinal(history.Key, fromPeriod) >= 0 && string.CompareOrdinal(history.Key, toPeriod) <= 0)
                .OrderBy(history => history.Key, StringComparer.Ordinal)
                .Select(history => history.Value)
                .ToList();
        }

        private static IEnumerable<GLHistory> LastUpTo(IDictionary<string, GLHistory> historyForKey, string period, bool includeBound, bool isBalanceResetEachYear)
        {
            var last = historyForKey
                .Where(history => includeBound ? string.CompareOrdinal(history.Key, period) <= 0 : string.CompareOrdinal(history.Key, period) < 0)
                .OrderBy(history => history.Key, StringComparer.Ordinal)
                .LastOrDefault();

            // The first four characters of a YYYYMM key are its year.
            if (last.Value == null || isBalanceResetEachYear && last.Key.Substring(0, 4) != period.Substring(0, 4))
                return Enumerable.Empty<GLHistory>();

            return new[] { last.Value };
        }

        private async Task<IEnumerable<FinPeriod>> GetPeriodsOfYear(int year)
        {
            await _finPeriods.WarmupAsync();
            var finYear = year.ToString("0000");
            return _finPeriods.Values.Where(p => p.FinYear == finYear).OrderBy(p => p.FinPeriodID, StringComparer.Ordinal).ToList();
        }

        private string ToOrdinalDashYear(FinPeriod period)
        {
            return _financialPeriodFormatter.Reformat(period.FinPeriodID, FinancialPeriodFormat.OrdinalYear, FinancialPeriodFormat.OrdinalDashYear);
        }
    }
}
