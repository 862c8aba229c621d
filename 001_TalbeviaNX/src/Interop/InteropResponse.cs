/*
 * Immutable reply sent to the add-in for a request, holding its id, timestamp, status, error text
 * and an optional Microsoft Graph token requirement.
 */
using System;
using Talbevia.NX.Tools.Distribution;

namespace Talbevia.NX.Interop
{
    public class InteropResponse
    {
        public InteropResponse(
            string requestId,
            DateTime isoTimestamp,
            InteropResponseStatus status,
            string? error =  null,
            MicrosoftGraphAccessTokenRequirement? tokenRequirement = null)
        {
            RequestId = requestId;
            IsoTimestamp = isoTimestamp;
            Status = status;
            // A missing error becomes an empty string, so Error is never null.
            Error = error ?? string.Empty;
            TokenRequirement = tokenRequirement;
        }

        public readonly string RequestId;
        public readonly DateTime IsoTimestamp;
        public readonly InteropResponseStatus Status;
        public readonly string Error;
        public readonly MicrosoftGraphAccessTokenRequirement? TokenRequirement;
    }
}
