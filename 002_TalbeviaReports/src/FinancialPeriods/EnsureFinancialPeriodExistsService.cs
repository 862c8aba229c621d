/*
 * Confirms that a financial period id exists by looking it up in the shared period cache and
 * throwing a dedicated exception when the lookup yields nothing.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.FinancialPeriods
{
    public class EnsureFinancialPeriodExistsService : IEnsureFinancialPeriodExists
    {
        private readonly ICache<string, FinPeriod> _cache;
        
        public EnsureFinancialPeriodExistsService(ICache<string, FinPeriod> cache)
        {
            _cache = cache;
        }

        public async Task EnsureExistsAsync(string financialPeriod)
        {
            var period = await _cache.GetAsync(financialPeriod);
            
            // A null result from the cache is the only signal of a missing period here; any
            // non-null entry passes without further checks.
            if (period == null)
                throw new FinancialPeriodDoesNotExistException(financialPeriod);
        }
    }
}
