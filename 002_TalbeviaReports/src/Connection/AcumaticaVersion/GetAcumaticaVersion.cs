using System;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// The server's version, read once per connection scope. A failed read is not kept, so the
    /// next call reads again.
    /// </summary>
    public class GetAcumaticaVersion : IGetAcumaticaVersion
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IGetAcumaticaBuildVersionFromEntityEndpoint _getBuildVersionFromEntityEndpoint;
        private readonly IAsyncSemaphoreLocker _asyncSemaphoreLocker;
        private Version _version;

        public GetAcumaticaVersion(
            IAcumaticaConnection connection,
            IGetAcumaticaBuildVersionFromEntityEndpoint getBuildVersionFromEntityEndpoint,
            IAsyncSemaphoreLocker asyncSemaphoreLocker)
        {
            _connection = connection;
            _getBuildVersionFromEntityEndpoint = getBuildVersionFromEntityEndpoint;
            _asyncSemaphoreLocker = asyncSemaphoreLocker;
        }

        public async Task<Version> GetVersionAsync()
        {
            if (_version == null)
            {
                // Concurrent first callers wait for one read instead of each asking the server.
                await _asyncSemaphoreLocker.LockAsync(async () =>
                {
                    if (_version == null)
                    {
                        _version = await _getBuildVersionFromEntityEndpoint.TryGetVersionAsync();
                    }
                });
            }

            return _version ?? throw new TalbeviaException($"The ERP version of connection {_connection.Name} could not be read from {_connection.Url}.");
        }
    }
}
