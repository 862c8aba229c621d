using Autofac;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    // This cannot inherit from ManagedDisposableBase, because the connection contexts
    // have to get disposed whenever the user's input is modifies,
    // so the cache values getters always have up-to-date context.
    public class GetPotentialGenericInquiries : IGetPotentialGenericInquiries
    {
        private readonly IGetEdmModelEntity _getEdmModelEntity;
        private readonly IGetPotentialArgumentValuesAsynchronously _asynchronousValueGetter;

        /// <summary>
        /// Inquiry suggestions come from the complete set of entity names, since there is no
        /// filtered lookup to use instead.
        /// </summary>
        public GetPotentialGenericInquiries(
            GetPotentialArgumentValuesAsynchronously.Factory asynchronousValueGetterFactory,
            IGetEdmModelEntity getEdmModelEntity)
        {
            _getEdmModelEntity = getEdmModelEntity;

            // This seems to be a common pattern in Acumatica API calls:
            //  - "GetAll" selects all of a value, which can in turn be filtered with LINQ.
            //  - "GetSuggested" selects only some values, using the AutoComplete service.
            // Since there are no filtered values here (there is no "Search" equivalent),
            // we have to use the GetAll data set.
            _asynchronousValueGetter = asynchronousValueGetterFactory(
                async () => (await _getEdmModelEntity.GetAllEntityNamesAsync())
                    .Select(inquiryName => new PotentialArgumentValue(inquiryName, null)));
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _asynchronousValueGetter.GetAllPossibleValues();
    }
}
