/*
 * Clears gentle progress when disposed: disposing reports an empty string through the event
 * source, and the throttled factory passes empty strings on without delay.
 */
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    public class GentleProgressResetScope : ManagedDisposableBase, IGentleProgressResetScope
    {
        private readonly IGentleProgressEventSource _gentleProgressEventSource;

        public GentleProgressResetScope(IGentleProgressEventSource gentleProgressEventSource)
        {
            _gentleProgressEventSource = gentleProgressEventSource;
        }

        protected override void OnDispose()
        {
            _gentleProgressEventSource.ReportProgress(string.Empty);
        }
    }
}
