using Autofac;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.FinancialPeriods;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    // This cannot inherit from ManagedDisposableBase, because the connection contexts
    // have to get disposed whenever the user's input is modifies,
    // so the cache values getters always have up-to-date context.
    public class GetPotentialFinancialPeriods : IGetPotentialFinancialPeriods
    {
        private readonly IGetAllFinancialPeriodIds _getAllFinancialPeriodIds;
        private readonly IGetPotentialArgumentValuesAsynchronously _asynchronousValueGetter;

        /// <summary>
        /// Builds the value getter once, so every suggestion comes from the full ordered list of
        /// financial period ids, with no description attached to any of them.
        /// </summary>
        public GetPotentialFinancialPeriods(
            GetPotentialArgumentValuesAsynchronously.Factory asynchronousValueGetterFactory,
            IGetAllFinancialPeriodIds getAllFinancialPeriodIds)
        {
            _getAllFinancialPeriodIds = getAllFinancialPeriodIds;

            // This seems to be a common pattern in Acumatica API calls:
            //  - "GetAll" selects all of a value, which can in turn be filtered with LINQ.
            //  - "GetSuggested" selects only some values, using the AutoComplete service.
            // Since there are no filtered values here (there is no "Search" equivalent),
            // we have to use the GetAll data set.
            _asynchronousValueGetter = asynchronousValueGetterFactory(
                async () => (await _getAllFinancialPeriodIds.GetAllPeriodIdsInOrderAsync())
                    .Select(periodId => new PotentialArgumentValue(periodId, null)));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _asynchronousValueGetter.GetAllPossibleValues();
    }
}
