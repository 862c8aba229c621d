/*
 * Decides whether a period is an adjustment period: it must be the last period of its year and
 * have a start date equal to its end date.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.FinancialPeriods
{
    public class IsAdjustmentFinancialPeriodService : IIsAdjustmentFinancialPeriod
    {
        private readonly IIsLastPeriodOfYear _isLastPeriodOfYear;
        private readonly ICache<string, FinPeriod> _cache;

        public IsAdjustmentFinancialPeriodService(IIsLastPeriodOfYear isLastPeriodOfYear,
            ICache<string, FinPeriod> cache)
        {
            _isLastPeriodOfYear = isLastPeriodOfYear;
            _cache = cache;
        }

        public async Task<bool> IsAdjustmentFinancialPeriodAsync(string financialPeriodId)
        {
            // Non-final periods return false here without the cache lookup below.
            if (await _isLastPeriodOfYear.IsLastPeriodOfYearAsync(financialPeriodId) == false)
                return false;

            // The cache is warmed before the lookup; the period is known to exist because the
            // last-period check above throws for unknown ids.
            await _cache.WarmupAsync();
            var financialPeriod = await _cache.GetAsync(financialPeriodId);

            // A period whose start and end dates are equal counts as an adjustment period; a last
            // period spanning any longer range does not.
            return financialPeriod.StartDate == financialPeriod.EndDate;
        }
    }
}
