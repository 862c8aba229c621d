/*
 * Lists every financial period id held in the period cache, converted from MMYYYY to MM-YYYY and
 * sorted chronologically by the period comparer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.FinancialPeriods
{
    public class GetAllFinancialPeriodIdsService : IGetAllFinancialPeriodIds
    {
        private readonly ICache<string, FinPeriod> _cache;
        private readonly IFinancialPeriodFormatter _financialPeriodFormatConverter;
        private readonly IFinancialPeriodComparer _financialPeriodComparer;

        public GetAllFinancialPeriodIdsService(ICache<string, FinPeriod> cache,
            IFinancialPeriodFormatter financialPeriodFormatConverter, IFinancialPeriodComparer financialPeriodComparer)
        {
            _cache = cache;
            _financialPeriodFormatConverter = financialPeriodFormatConverter;
            _financialPeriodComparer = financialPeriodComparer;
        }

        public async Task<IEnumerable<string>> GetAllPeriodIdsInOrderAsync()
        {
            // The cache is warmed before reading its keys so the list reflects all periods rather
            // than only those loaded so far.
            await _cache.WarmupAsync();

            // Keys are expected to be six-digit MMYYYY strings; any other key makes Reformat
            // throw. Select and OrderBy are deferred, so reformatting and sorting run when the
            // caller enumerates the result.
            return _cache.Keys.Select(periodId => _financialPeriodFormatConverter.Reformat(periodId,
                FinancialPeriodFormat.OrdinalYear, FinancialPeriodFormat.OrdinalDashYear)).OrderBy(x => x, _financialPeriodComparer);
        }
    }
}
