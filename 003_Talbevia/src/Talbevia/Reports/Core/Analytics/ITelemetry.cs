using System.Collections.Generic;
using Microsoft.ApplicationInsights;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Telemetry of one add-in (or one workbook connection scope). The add-in supplies the
    /// implementation that owns and configures the client.
    /// </summary>
    public interface ITelemetry
    {
        /// <summary>
        /// The underlying client, for direct traces and for flushing before the process goes away.
        /// </summary>
        TelemetryClient Instance { get; }

        /// <summary>
        /// Starts one operation; telemetry sent until the scope is disposed carries its id.
        /// </summary>
        TelemetryOperationScope CreateOperationScope();

        /// <summary>
        /// Sets the user and session that following telemetry is attributed to.
        /// </summary>
        void UpdateUserInfo(string userId, string authenticatedUserId, string sessionId);

        void TrackTrace(string message, IDictionary<string, string> properties = null);
    }
}
