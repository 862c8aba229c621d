using System;
using System.Globalization;
using System.Threading;

namespace Talbevia.Reports.Core.Analytics
{
    public class AnalyticsMultipleItemProcessingScope : IAnalyticsMultipleItemProcessingScope
    {
        public const string TotalItemCountKey = "TotalItemCount";
        public const string ProcessedItemCountKey = "ProcessedItemCount";

        private readonly int _totalItemCount;
        private readonly IAnalyticsOperationTrackingScope _operationTrackingScope;
        private int _processedItemCount;
        private int _isDisposed;

        public AnalyticsMultipleItemProcessingScope(string operationName, int totalItemCount, Func<string, IAnalyticsOperationTrackingScope> operationTrackingScopeFactory)
        {
            _totalItemCount = totalItemCount;
            _operationTrackingScope = operationTrackingScopeFactory(operationName);
            _operationTrackingScope.IndicateMetadata(TotalItemCountKey, totalItemCount.ToString(CultureInfo.InvariantCulture));
        }

        public void IndicateSingleItemProcessed()
        {
            Interlocked.Increment(ref _processedItemCount);
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _isDisposed, 1) == 1)
                return;

            var processedItemCount = Volatile.Read(ref _processedItemCount);
            _operationTrackingScope.IndicateMetadata(ProcessedItemCountKey, processedItemCount.ToString(CultureInfo.InvariantCulture));
            if (processedItemCount >= _totalItemCount)
            {
                _operationTrackingScope.Complete();
            }

            _operationTrackingScope.Dispose();
        }
    }
}
