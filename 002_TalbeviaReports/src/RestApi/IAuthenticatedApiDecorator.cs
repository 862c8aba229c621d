/*
 * Disposable wrapper exposing an authenticated API instance of the given type.
 */
using System;

namespace Talbevia.Reports.RestApi
{
    public interface IAuthenticatedApiDecorator<TApi> : IDisposable
    {
        TApi Api { get; }
    }
}
