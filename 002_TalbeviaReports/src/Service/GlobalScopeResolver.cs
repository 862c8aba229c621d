using Autofac;
using Autofac.Core;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// Resolves from the container itself, never from a connection scope. Registered as a single
    /// instance, so the lifetime scope it receives is the container's root.
    /// </summary>
    public class GlobalScopeResolver : IGlobalScopeResolver
    {
        private readonly ILifetimeScope _rootScope;

        public GlobalScopeResolver(ILifetimeScope rootScope)
        {
            _rootScope = rootScope;
        }

        public TService Resolve<TService>(params Parameter[] parameters)
        {
            return _rootScope.Resolve<TService>(parameters);
        }
    }
}
