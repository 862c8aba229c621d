using System;
using System.Net;

namespace Talbevia.Reports.ErrorHandling
{
    /// <summary>
    /// A web request answered with a status outside 2xx. The retry policy reads HttpStatusCode to
    /// decide whether to try again.
    /// </summary>
    public class HttpNonSuccessStatusCodeException : Exception
    {
        public HttpNonSuccessStatusCodeException(HttpStatusCode httpStatusCode)
            : base($"The server answered {(int)httpStatusCode} ({httpStatusCode}).")
        {
            HttpStatusCode = httpStatusCode;
        }

        public HttpStatusCode HttpStatusCode { get; }
    }
}
