/*
 * Disposable session scope that exposes its cookie container for the requests made within it.
 */
using System;
using System.Net;

namespace Talbevia.Reports.RestApi
{
    public interface IAuthenticatedRestSessionScope : IDisposable
    {
        CookieContainer CookieContainer { get; }
    }
}
