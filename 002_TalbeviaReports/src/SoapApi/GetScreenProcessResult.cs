using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Talbevia.Reports.AcumaticaSoap;

namespace Talbevia.Reports.SoapApi
{
    /// <summary>
    /// Waits for the process a screen action started (a release, a mass process) to end, asking
    /// the server once a second.
    /// </summary>
    public class GetScreenProcessResult : IGetScreenProcessResult
    {
        private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// A process the server aborted throws a FaultException with the server's message, as the
        /// screen's own errors do, so callers report both the same way. NotExists (no process was
        /// started) counts as done.
        /// </summary>
        public async Task<ProcessResult> GetProcessResult(ScreenSoap screen, string screenID)
        {
            var result = await screen.GetProcessStatusAsync(screenID);
            while (result.Status == ProcessStatus.InProcess)
            {
                await Task.Delay(PollingInterval);
                result = await screen.GetProcessStatusAsync(screenID);
            }

            if (result.Status == ProcessStatus.Aborted)
            {
                throw new FaultException(result.Message);
            }

            return result;
        }
    }
}
