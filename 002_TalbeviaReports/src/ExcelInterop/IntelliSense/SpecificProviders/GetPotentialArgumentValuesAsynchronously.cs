/*
 * Caches a suggestion list that is loaded in the background. The first request starts the
 * asynchronous load and returns null at once. When the load completes, the list is stored and
 * IntelliSense is invalidated so it asks again and now gets the values. DropCache resets the cache
 * to null so the next request loads again.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    using ExcelDna.IntelliSense;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Talbevia.Reports.Util.Concurrency;
    using Talbevia.Reports.Core.Concurrency;

    public class GetPotentialArgumentValuesAsynchronously : IGetPotentialArgumentValuesAsynchronously
    {
        private readonly IIntelliSenseEvents _intelliSenseEvents;
        private readonly IConditionalLocker _conditionalLocker;
        private readonly IAsyncExecutor _asyncExecutor;
        private readonly Func<Task<IEnumerable<IPotentialArgumentValue>>> _getPotentialArgumentValuesAsync;
        /// <summary>
        /// This field is written from the asynchronous continuation and read by callers on another
        /// thread, hence volatile. Null means not yet loaded, or dropped.
        /// </summary>
        private volatile IEnumerable<IPotentialArgumentValue> _argumentValues;

        public GetPotentialArgumentValuesAsynchronously(
            IIntelliSenseEvents intelliSenseEvents,
            IConditionalLocker conditionalLocker,
            IAsyncExecutor asyncExecutor,
            Func<Task<IEnumerable<IPotentialArgumentValue>>> getPotentialArgumentValuesAsync)
        {
            _intelliSenseEvents = intelliSenseEvents;
            _conditionalLocker = conditionalLocker;
            _asyncExecutor = asyncExecutor;
            _getPotentialArgumentValuesAsync = getPotentialArgumentValuesAsync;
        }

        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
        {
            // A load is started only when the cache is null, as checked through the conditional
            // locker. The lambda only starts the asynchronous work and does not wait for it.
            _conditionalLocker.LockAndExecuteIf(() => _argumentValues is null, 
                () =>
                {
                    _asyncExecutor.ExecuteAsync(async () =>
                    {
                        _argumentValues = await _getPotentialArgumentValuesAsync();

                        // Invalidating after the assignment makes sure the refreshed IntelliSense
                        // sees the stored list.
                        _intelliSenseEvents.Invalidate();
                    });
                });

            // Returns whatever is cached now, which stays null until the first load finishes.
            return _argumentValues;
        }

        public void DropCache()
        {
            _argumentValues = null;
        }

        /// <summary>
        /// Factory whose only argument is the loading function.
        /// </summary>
        public delegate IGetPotentialArgumentValuesAsynchronously Factory(Func<Task<IEnumerable<IPotentialArgumentValue>>> getPotentialArgumentValuesAsync);
    }
}
