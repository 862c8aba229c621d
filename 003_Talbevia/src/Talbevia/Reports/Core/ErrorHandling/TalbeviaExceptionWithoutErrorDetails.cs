using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// A user-facing error whose message says all the user needs; no technical details are offered.
    /// The cause is kept as the inner exception for telemetry.
    /// </summary>
    [Serializable]
    public class TalbeviaExceptionWithoutErrorDetails : TalbeviaException
    {
        public TalbeviaExceptionWithoutErrorDetails(string message, Exception innerException)
            : base(message, innerException)
        {
            ShouldOfferStackTraceDetails = false;
        }

        protected TalbeviaExceptionWithoutErrorDetails(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
