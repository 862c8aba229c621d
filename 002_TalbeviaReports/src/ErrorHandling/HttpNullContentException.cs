using System;

namespace Talbevia.Reports.ErrorHandling
{
    /// <summary>
    /// A successful web response came without content.
    /// </summary>
    public class HttpNullContentException : Exception
    {
        public HttpNullContentException()
            : base("The server's response has no content.")
        {
        }
    }
}
