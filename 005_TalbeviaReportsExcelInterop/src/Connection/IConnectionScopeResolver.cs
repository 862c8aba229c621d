/*
 * Resolves services for a given connection, with optional Autofac parameters. Resolve returns the
 * service directly, while ResolveWithoutCaching returns an IAsyncDisposableOf wrapper that gives
 * the caller something to dispose when done.
 */
using Autofac.Core;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IConnectionScopeResolver
{
    TService Resolve<TService>(
        IAcumaticaConnection connection,
        params Parameter[] parameters);

    IAsyncDisposableOf<TService> ResolveWithoutCaching<TService>(
        IAcumaticaConnection connection,
        params Parameter[] parameters);
}
