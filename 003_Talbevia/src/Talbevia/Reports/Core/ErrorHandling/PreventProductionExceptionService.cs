using System;
using System.Diagnostics;

namespace Talbevia.Reports.Core.ErrorHandling
{
    public class PreventProductionExceptionService : IPreventProductionException
    {
        /// <summary>
        /// The exception is written to the trace listeners rather than to error telemetry, because
        /// analytics itself runs through this guard and must not feed back into it.
        /// </summary>
        public void Wrap(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            try
            {
                action();
            }
            catch (Exception exception)
            {
                Trace.TraceError($"[prevent-production-exception] {exception}");
            }
        }
    }
}
