/*
 * Offers the field names of the inquiry currently named in the formula as suggestions, loading
 * them through the asynchronous value getter. Whenever InquiryContext emits a new inquiry name,
 * the getter's cache is dropped, so the next request loads fields for that inquiry. The load reads
 * CurrentInquiryName when it runs, not when it is built. An inquiry that does not exist yields an
 * empty list. Disposal releases the inquiry-name subscription.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    public class GetPotentialInquiryFilterColumns : ManagedDisposableBase, IGetPotentialInquiryFilterColumns
    {
        private readonly IInquiryContext _inquiryContext;
        private readonly IEntityPropsOperations _entityPropsOperations;
        private readonly IDoesInquiryExist _doesInquiryExist;
        private readonly IDisposable _inquiryNameSubscription;
        private readonly IGetPotentialArgumentValuesAsynchronously _asynchronousValueGetter;

        public GetPotentialInquiryFilterColumns(
            IInquiryContext inquiryContext,
            GetPotentialArgumentValuesAsynchronously.Factory asynchronousValueGetterFactory,
            IEntityPropsOperations entityPropsOperations,
            IDoesInquiryExist doesInquiryExist)
        {
            _inquiryContext = inquiryContext;
            _entityPropsOperations = entityPropsOperations;
            _doesInquiryExist = doesInquiryExist;

            // Any emission counts as a change; the value itself is not used, because the load
            // reads CurrentInquiryName instead.
            _inquiryNameSubscription = _inquiryContext.InquiryName
                .Subscribe(_ => OnInquiryNameChanged());

            _asynchronousValueGetter = asynchronousValueGetterFactory(
                // With the press of a key, the Talbevia.Reports.ExcelInterop.IntelliSense.Listeners.InquiryContext will be updated
                // for the CurrentInquiryName to contain the most up-to-date inquiry name available.
                async () => {
                    string inquiryName = _inquiryContext.CurrentInquiryName;
                    // The existence check comes before the field query, so an unknown or partly
                    // typed name yields an empty list rather than a field lookup.
                    if (!await _doesInquiryExist.GetDoesInquiryExistAsync(inquiryName))
                    {
                        return Enumerable.Empty<IPotentialArgumentValue>();
                    }

                    return (await _entityPropsOperations.GetAllFieldNamesAsync(inquiryName))
                        .Select(fieldName => new PotentialArgumentValue(fieldName, null));
                });
        }

        private void OnInquiryNameChanged()
        {
            // Without this, cached field names of the previous inquiry would keep being offered
            // after the user switched inquiries.
            _asynchronousValueGetter.DropCache();
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => _asynchronousValueGetter.GetAllPossibleValues();

        protected override void OnDispose()
        {
            // Ends the subscription so that name changes no longer reach the value getter after
            // disposal.
            _inquiryNameSubscription.Dispose();
        }
    }
}
