/*
 * Keeps one dependency-injection lifetime scope per workbook name and starts or stops that
 * workbook's request handler, VBA interop handler and VBA callback listener inside it.
 * StartIfNeeded creates the scope if missing and runs the start sequence once per name, and
 * StopIfNeeded stops those services and disposes the scope. ResolveWorkbookScoped can create a
 * scope without starting anything. Tracing uses the workbook scope's telemetry when that scope
 * exists and the root container's otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autofac;
using Talbevia.NX.Tools.Analytics;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.NX.Tools.VbaInterop;
using Talbevia.NX.Tools.VbaInterop.Callbacks;

namespace Talbevia.NX.Interop
{
    public class PerWorkbookInteropBackend : IPerWorkbookInteropBackend
    {
        private readonly IFindWorkbook _findWorkbook;
        private readonly IGetNxCompatibleWorkbookNameHash _getNXWorkbookNameHash;
        /// <summary>
        /// The Lazy wrapper makes sure that when two threads add the same name at once, only the
        /// stored Lazy ever begins a lifetime scope.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<ILifetimeScope>> _scopes = new ConcurrentDictionary<string, Lazy<ILifetimeScope>>();
        // Names whose handlers were started; ResolveWorkbookScoped can create a scope before that.
        private readonly ConcurrentDictionary<string, bool> _startedWorkbookNames = new ConcurrentDictionary<string, bool>();

        public PerWorkbookInteropBackend(IFindWorkbook findWorkbook, IGetNxCompatibleWorkbookNameHash getNXWorkbookNameHash)
        {
            _findWorkbook = findWorkbook;
            _getNXWorkbookNameHash = getNXWorkbookNameHash;
        }

        public void StartIfNeeded(string workbookName)
        {
            // An unknown workbook name throws before any scope is created.
            var workbook = _findWorkbook.FindByName(workbookName) ?? throw new ImpossibleExecutionFlowException($"Workbook {workbookName} is null");

            var scope = GetOrAddWorkbookScope(workbookName, out _);

            scope.Resolve<ITelemetry>();

            Trace("Trying to start", workbookName);

            // No need to call Start Interop Request Handler if it is already started for the same workbook
            if (!_startedWorkbookNames.TryAdd(workbookName, true))
            {
                Trace("Returning - the interop backend is already started", workbookName);
                return;
            }
            
            Trace("Starting the request handler", workbookName);

            // The handler's Start is async void, so this call does not wait for the request loop.
            // The VBA handler and the callback listener are then started in this order from the
            // same scope.
            scope.Resolve<IInteropRequestHandler>().Start(workbook);

            Trace("Initializing the VBA interop handler", workbookName);

            scope.Resolve<IVbaInteropHandler>().Initialize(workbookName);

            Trace("Starting the VBA callback request listener", workbookName);

            scope.Resolve<IVbaCallbackRequestListener>().Start(workbookName);

            Trace("Ready", workbookName);
        }

        public void StopIfNeeded(string workbookName)
        {
            Trace("Shutting down", workbookName);

            // The started flag is removed even when no scope exists, so a later StartIfNeeded runs
            // the full start sequence again.
            _startedWorkbookNames.TryRemove(workbookName, out _);
            if (_scopes.TryRemove(workbookName, out var lazyScope))
            {
                // Telemetry is flushed before the services are stopped, and the scope is disposed
                // last. After that the name maps to nothing, and a later call creates a fresh
                // scope.
                lazyScope.Value.Resolve<ITelemetry>().Instance.Flush();
                lazyScope.Value.Resolve<IInteropRequestHandler>().Stop();
                lazyScope.Value.Resolve<IVbaInteropHandler>().Shutdown();
                lazyScope.Value.Resolve<IVbaCallbackRequestListener>().Stop();
                lazyScope.Value.Dispose();
            }
        }

        public TService ResolveWorkbookScoped<TService>(string workbookName)
        {
            // Creates the scope on demand, so services can be resolved for a workbook whose
            // handlers have not been started.
            return GetOrAddWorkbookScope(workbookName, out _).Resolve<TService>();
        }

        private ILifetimeScope GetOrAddWorkbookScope(string workbookName, out bool hasAlreadyExisted)
        {
            // hasAlreadyExisted is true only when this first lookup finds the entry. If another
            // thread adds it between this lookup and GetOrAdd, it reports false while returning
            // that thread's scope.
            if (_scopes.TryGetValue(workbookName, out var scope))
            {
                hasAlreadyExisted = true;
                return scope.Value;
            }

            hasAlreadyExisted = false;
            // The scope is tagged with the workbook name, and ServiceLocator.Container must
            // already be set when Value is first read.
            var lazyScope = _scopes.GetOrAdd(workbookName, new Lazy<ILifetimeScope>(() => ServiceLocator.Container!.BeginLifetimeScope(workbookName)));
            return lazyScope.Value;
        }

        private void Trace(string message, string workbookName)
        {
            var eventProps = new Dictionary<string, string>
            {
                {"WorkbookNameHash", _getNXWorkbookNameHash.Get(workbookName)},
            };

            // Reading Value below begins the scope if its entry was added but the scope was not
            // yet created.
            _scopes.TryGetValue(workbookName, out var scope);

            var telemetry = scope?.Value.Resolve<ITelemetry>();
            // Falls back to the root container when no scope exists for the name, and traces
            // nothing if there is no container either.
            if (telemetry is null)
                telemetry = ServiceLocator.Container?.Resolve<ITelemetry>() ;

            telemetry?.Instance.TrackTrace($"[per-workbook-interop-backend] {message}", eventProps);
        }
    }
}
