using System;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Times one operation and sends it as an event when disposed. Call Complete on success
    /// before disposal; otherwise the operation is reported as not completed.
    /// </summary>
    public interface IAnalyticsOperationTrackingScope : IDisposable
    {
        /// <summary>
        /// Adds a field to the event; a later value for the same key replaces the earlier one.
        /// </summary>
        void IndicateMetadata(string key, string value);

        void Complete();
    }
}
