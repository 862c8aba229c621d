/*
 * Holds the message the add-in sends back over the socket, including an optional Graph access
 * token, with value equality across all six fields.
 */
using System;

namespace Talbevia.NX.Interop
{
    public class InteropRequest : IEquatable<InteropRequest>
    {
        public readonly string RequestId;
        public readonly string IsoTimestamp;
        public readonly InteropRequestCommandType Command;
        public readonly InteropRequestStatus Status;
        public readonly InteropRequestTelemetryContext TelemetryContext;
        public readonly string MicrosoftGraphAccessToken;

        public InteropRequest(string requestId, string isoTimestamp, InteropRequestCommandType command, InteropRequestStatus status, InteropRequestTelemetryContext telemetryContext, string microsoftGraphAccessToken)
        {
            RequestId = requestId;
            IsoTimestamp = isoTimestamp;
            Command = command;
            Status = status;
            TelemetryContext = telemetryContext;
            MicrosoftGraphAccessToken = microsoftGraphAccessToken;
        }

        /// <summary>
        /// RequestId and IsoTimestamp are dereferenced directly, so a null in either on this
        /// instance throws. The telemetry context and the token are compared null-safely and count
        /// as equal when both are null.
        /// </summary>
        public bool Equals(InteropRequest other)
        {
            if (other == null)
            {
                return false;
            }

            return RequestId.Equals(other.RequestId)
                   && IsoTimestamp.Equals(other.IsoTimestamp)
                   && Command.Equals(other.Command)
                   && Status.Equals(other.Status)
                   && (TelemetryContext?.Equals(other.TelemetryContext) ?? other.TelemetryContext == null)
                   && (MicrosoftGraphAccessToken?.Equals(other.MicrosoftGraphAccessToken) ?? other.MicrosoftGraphAccessToken == null);
        }
    }
}
