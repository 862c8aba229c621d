using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// One client per connection scope. Its configuration has no instrumentation key, so the
    /// client records context but sends nothing.
    /// </summary>
    public class TelemetryService : ITelemetry, IDisposable
    {
        private readonly TelemetryConfiguration _configuration = new();

        public TelemetryService() => Instance = new TelemetryClient(_configuration);

        public TelemetryClient Instance { get; }

        public TelemetryOperationScope CreateOperationScope() => new(Instance);

        public void UpdateUserInfo(string userId, string authenticatedUserId, string sessionId)
        {
            Instance.Context.User.Id = userId;
            Instance.Context.User.AuthenticatedUserId = authenticatedUserId;
            Instance.Context.Session.Id = sessionId;
        }

        public void TrackTrace(string message, IDictionary<string, string> properties = null) =>
            Instance.TrackTrace(message, properties);

        /// <summary>
        /// Ends the configuration's channel when the scope that owns this service is disposed.
        /// </summary>
        public void Dispose() => _configuration.Dispose();
    }
}
