/*
 * Resolves a service by type through Autofac, passing optional parameters.
 */
namespace Talbevia.Reports.Service
{
    public interface IGlobalScopeResolver
    {
        TService Resolve<TService>(params Autofac.Core.Parameter[] parameters);
    }
}
