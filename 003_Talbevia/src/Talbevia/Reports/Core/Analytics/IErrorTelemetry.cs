using System;

namespace Talbevia.Reports.Core.Analytics
{
    public interface IErrorTelemetry
    {
        /// <summary>
        /// Reports the error unless it is no error worth reporting (null, or a cancellation).
        /// </summary>
        void TrackErrorIfNeeded(Exception exception);
    }
}
