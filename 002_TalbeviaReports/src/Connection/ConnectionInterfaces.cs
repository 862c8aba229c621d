using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using Autofac.Core;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection
{
    /// <summary>
    /// Tells scope creation whether services bound to the connection are started right away or left
    /// alone.
    /// </summary>
    public enum ConnectionScopedServicesBootstrappingBehavior
    {
        Boostrap,
        DoNotBootstrap,
    }

    public interface IClearCachesForNonOfflineConnections
    {
        void ClearCachesForNonOfflineConnections(string workbookName);
    }

    public interface IClearConnectionCache
    {
        void ResetConnectionCache(AcumaticaConnection connection);
    }

    /// <summary>
    /// One DI lifetime scope per connection; disposing it ends that connection's services and drops
    /// its cached function results.
    /// </summary>
    public interface IConnectionScope : IDisposable
    {
        IComponentContext Context { get; }
        /// <summary>
        /// Function results are keyed by call info, so an identical call repeated on the same
        /// connection reuses the stored result until ClearCache runs.
        /// </summary>
        ConcurrentDictionary<FunctionCallInfo, object> FunctionResultCache { get; }
        void ClearCache();
    }

    public interface IConnectionScopeResolver
    {
        TService Resolve<TService>(IAcumaticaConnection connection, params Parameter[] parameters);
        /// <summary>
        /// The caller owns the returned wrapper and has to dispose it, because the resolved service
        /// is not kept in the scope cache.
        /// </summary>
        IDisposableOf<TService> ResolveWithoutCaching<TService>(IAcumaticaConnection connection, params Parameter[] parameters);
    }

    public interface IDropInquiryMetadataForNonOfflineConnections
    {
        System.Threading.Tasks.Task DropAsync(string workbookName, CancellationToken? cancellationToken = null);
    }

    public interface IFindConnection
    {
        /// <summary>
        /// The lookup is done inside one workbook, and the name is matched case-insensitively.
        /// </summary>
        AcumaticaConnection FindByName(string workbookName, string caseInsensitiveName);
    }

    public interface IGetConnectionScope
    {
        IConnectionScope GetConnectionScope(IAcumaticaConnection connection);
    }

    public interface IGetLoadedConnections
    {
        IEnumerable<AcumaticaConnection> GetLoadedConnections();
        IEnumerable<AcumaticaConnection> GetLoadedConnections(Microsoft.Office.Interop.Excel.Workbook workbook);
        IEnumerable<AcumaticaConnection> GetLoadedConnections(string workbookName);
    }
}
