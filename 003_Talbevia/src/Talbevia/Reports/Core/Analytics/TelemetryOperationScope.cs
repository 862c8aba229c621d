using System;
using Microsoft.ApplicationInsights;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Gives the client a fresh operation id for its lifetime and puts the previous id back on
    /// dispose, so telemetry sent in between is correlated as one operation.
    /// </summary>
    public class TelemetryOperationScope : IDisposable
    {
        private readonly TelemetryClient _client;
        private readonly string _previousOperationId;
        private bool _isDisposed;

        public TelemetryOperationScope(TelemetryClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _previousOperationId = _client.Context.Operation.Id;
            OperationId = Guid.NewGuid().ToString("N");
            _client.Context.Operation.Id = OperationId;
        }

        public string OperationId { get; private set; }

        /// <summary>
        /// Joins an operation started elsewhere, e.g. by the peer that sent the request. A null or
        /// empty id keeps the current one.
        /// </summary>
        public void UpdateOperationId(string operationId)
        {
            if (_isDisposed || string.IsNullOrEmpty(operationId))
                return;

            OperationId = operationId;
            _client.Context.Operation.Id = operationId;
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            _client.Context.Operation.Id = _previousOperationId;
        }
    }
}
