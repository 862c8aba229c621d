/*
 * Adapts an ICache into a suggestion source. The loader it builds first warms the cache, then
 * projects each cached item through the given selector. The asynchronous getter it wraps handles
 * the background loading and the storing of that result.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Talbevia.Reports.Service;

    public class GetPotentialArgumentValuesFromGenericCache<TCacheItem> : IGetPotentialArgumentValuesFromGenericCache<TCacheItem>
    {
        private readonly IGetPotentialArgumentValuesAsynchronously _asynchronousValueGetter;
        private readonly ICache<string, TCacheItem> _cache;
        private readonly Func<TCacheItem, IPotentialArgumentValue> _selectValue;

        public GetPotentialArgumentValuesFromGenericCache(
            GetPotentialArgumentValuesAsynchronously.Factory asynchronousValueGetterFactory,
            ICache<string, TCacheItem> cache,
            Func<TCacheItem, IPotentialArgumentValue> selectValue)
        {
            _cache = cache;
            _selectValue = selectValue;
            // The Select is deferred, so the selector runs each time the stored sequence is
            // enumerated, not once at load time.
            _asynchronousValueGetter = asynchronousValueGetterFactory.Invoke(async () =>
            {
                await _cache.WarmupAsync();
                return _cache.Values.Select(_selectValue);
            });
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues() => _asynchronousValueGetter.GetAllPossibleValues();

        /// <summary>
        /// Factory whose only argument is the item-to-suggestion selector.
        /// </summary>
        public delegate IGetPotentialArgumentValuesFromGenericCache<TCacheItem> Factory(Func<TCacheItem, IPotentialArgumentValue> selectValue);
    }
}
