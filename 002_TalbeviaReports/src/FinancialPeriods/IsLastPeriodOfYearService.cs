/*
 * Tells whether a period is the final one of its year by taking the ordered period list, keeping
 * those with the same year, and comparing the input with the last of them. The input must exist in
 * the cache and is compared by exact string, so it must be in the same MM-YYYY form the list uses.
 */
using System.Linq;
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
    public class IsLastPeriodOfYearService : IIsLastPeriodOfYear
    {
        private readonly IEnsureFinancialPeriodExists _ensureFinancialPeriodExists;
        private readonly IGetFinancialPeriodYear _getFinancialPeriodYear;
        private readonly IGetAllFinancialPeriodIds _getAllFinancialPeriodIds;

        public IsLastPeriodOfYearService(IEnsureFinancialPeriodExists ensureFinancialPeriodExists,
            IGetFinancialPeriodYear getFinancialPeriodYear, IGetAllFinancialPeriodIds getAllFinancialPeriodIds)
        {
            _ensureFinancialPeriodExists = ensureFinancialPeriodExists;
            _getFinancialPeriodYear = getFinancialPeriodYear;
            _getAllFinancialPeriodIds = getAllFinancialPeriodIds;
        }

        public async Task<bool> IsLastPeriodOfYearAsync(string financialPeriod)
        {
            // An unknown period throws here, before the full list is fetched.
            await _ensureFinancialPeriodExists.EnsureExistsAsync(financialPeriod);

            var allPeriodsInOrder = await _getAllFinancialPeriodIds.GetAllPeriodIdsInOrderAsync();
            // With periods "01-2020" to "13-2020", only "13-2020" matches the last same-year
            // entry. Last() throws InvalidOperationException if no listed period shares the
            // input's year. The input's year is re-read for each element.
            return financialPeriod
                   == allPeriodsInOrder
                       .Where(period => _getFinancialPeriodYear.GetFinancialPeriodYear(period)
                                        == _getFinancialPeriodYear.GetFinancialPeriodYear(financialPeriod))
                       .Last();
        }
    }
}
