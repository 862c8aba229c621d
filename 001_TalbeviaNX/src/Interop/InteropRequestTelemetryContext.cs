/*
 * Carries the user, authenticated user, session and operation ids that a request supplies for
 * telemetry, and compares two contexts field by field with ordinal string equality.
 */
using System;

namespace Talbevia.NX.Interop
{
    public class InteropRequestTelemetryContext : IEquatable<InteropRequestTelemetryContext>
    {
        public readonly string UserId;
        public readonly string AuthenticatedUserId;
        public readonly string SessionId;
        public readonly string OperationId;

        public InteropRequestTelemetryContext(string userId, string authenticatedUserId, string sessionId, string operationId)
        {
            UserId = userId;
            AuthenticatedUserId = authenticatedUserId;
            SessionId = sessionId;
            OperationId = operationId;
        }

        /// <summary>
        /// A null other is never equal, while a field that is null on both sides counts as equal.
        /// </summary>
        public bool Equals(InteropRequestTelemetryContext? other)
        {
            if (other == null)
                return false;

            return
                string.Equals(UserId, other.UserId) &&
                string.Equals(AuthenticatedUserId, other.AuthenticatedUserId) &&
                string.Equals(SessionId, other.SessionId) &&
                string.Equals(OperationId, other.OperationId);
        }
    }
}
