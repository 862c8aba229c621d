using System;

namespace Talbevia.Reports.Api.Client
{
    /// <summary>
    /// A call the server answered with an error. ErrorContent holds the response body as received
    /// (the ERP's JSON error with exceptionMessage or message), or the transport's error message
    /// when no response came back.
    /// </summary>
    public class ApiException : Exception
    {
        public int ErrorCode { get; set; }

        public dynamic ErrorContent { get; private set; }

        public ApiException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ApiException(int errorCode, string message, dynamic errorContent)
            : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }
    }
}
