using System;
using RestSharp;

namespace Talbevia.Reports.Api.Client
{
    /// <summary>
    /// Turns a response into the exception its call throws, or null when the response is accepted.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, IRestResponse response);
}
