using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Sends one event named after the operation when disposed, carrying the metadata plus
    /// DurationMs and IsCompleted.
    /// </summary>
    public class AnalyticsOperationTrackingScope : IAnalyticsOperationTrackingScope
    {
        public const string DurationMsKey = "DurationMs";
        public const string IsCompletedKey = "IsCompleted";

        private readonly string _operationName;
        private readonly IAnalyticsCustomEventTrackingServiceCore _analyticsCustomEventTrackingServiceCore;
        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly object _lock = new object();
        private bool _isCompleted;
        private bool _isDisposed;

        public AnalyticsOperationTrackingScope(string operationName, IAnalyticsCustomEventTrackingServiceCore analyticsCustomEventTrackingServiceCore)
        {
            _operationName = operationName;
            _analyticsCustomEventTrackingServiceCore = analyticsCustomEventTrackingServiceCore;
        }

        public void IndicateMetadata(string key, string value)
        {
            lock (_lock)
            {
                _metadata[key] = value;
            }
        }

        public void Complete()
        {
            lock (_lock)
            {
                _isCompleted = true;
            }
        }

        public void Dispose()
        {
            Dictionary<string, string> eventData;
            lock (_lock)
            {
                // The event goes out once, however often the scope is disposed.
                if (_isDisposed)
                    return;

                _isDisposed = true;
                _stopwatch.Stop();
                eventData = new Dictionary<string, string>(_metadata)
                {
                    [DurationMsKey] = _stopwatch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture),
                    [IsCompletedKey] = _isCompleted.ToString(CultureInfo.InvariantCulture)
                };
            }

            _analyticsCustomEventTrackingServiceCore.Track(_operationName, new IDictionary<string, string>[] { eventData });
        }
    }
}
