using System;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Tracks an operation over a known number of items; it counts as completed when every item
    /// was indicated as processed before disposal.
    /// </summary>
    public interface IAnalyticsMultipleItemProcessingScope : IDisposable
    {
        void IndicateSingleItemProcessed();
    }
}
