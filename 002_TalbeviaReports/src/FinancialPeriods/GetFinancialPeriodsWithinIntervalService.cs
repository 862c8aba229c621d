/*
 * Returns the ordered financial periods that fall between an optional start and end period, both
 * bounds inclusive. A supplied bound must exist in the period cache, and a missing one throws
 * before any periods are listed; a null bound leaves that side of the range open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
    public class GetFinancialPeriodsWithinIntervalService : IGetFinancialPeriodsWithinInterval
    {
        private readonly IGetAllFinancialPeriodIds _getAllFinancialPeriodIds;
        private readonly IEnsureFinancialPeriodExists _ensureFinancialPeriodExists;
        private readonly IFinancialPeriodComparer _financialPeriodComparer;

        public GetFinancialPeriodsWithinIntervalService(IGetAllFinancialPeriodIds getAllFinancialPeriodIds,
            IEnsureFinancialPeriodExists ensureFinancialPeriodExists, IFinancialPeriodComparer financialPeriodComparer)
        {
            _getAllFinancialPeriodIds = getAllFinancialPeriodIds;
            _ensureFinancialPeriodExists = ensureFinancialPeriodExists;
            _financialPeriodComparer = financialPeriodComparer;
        }
        public async Task<IEnumerable<string>> GetFinancialPeriodsInRangeAsync(string startingPeriod, string endingPeriod)
        {
            // Each bound is checked separately, so a call with both bounds null skips the
            // existence checks and returns every period.
            if (startingPeriod != null)
                await _ensureFinancialPeriodExists.EnsureExistsAsync(startingPeriod);
            if (endingPeriod != null)
                await _ensureFinancialPeriodExists.EnsureExistsAsync(endingPeriod);

            // The list is already sorted, and the Where below keeps that order.
            var allPeriods = await _getAllFinancialPeriodIds.GetAllPeriodIdsInOrderAsync();

            // Bounds compare with >= and <=, so they are inclusive: start "02-2020" and end
            // "04-2020" keep "02-2020", "03-2020" and "04-2020". The filter is deferred, and each
            // comparison validates both strings as MM-YYYY when the result is enumerated.
            return allPeriods.Where(period => (startingPeriod == null || _financialPeriodComparer.Compare(period, startingPeriod) >= 0) && (endingPeriod == null || _financialPeriodComparer.Compare(period, endingPeriod) <= 0));
        }
    }
}
