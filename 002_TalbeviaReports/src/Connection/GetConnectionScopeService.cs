/*
 * Resolves a connection's scope by delegating straight to the static Common.GetConnectionScope.
 */
namespace Talbevia.Reports.Connection
{
public class GetConnectionScopeService : IGetConnectionScope
{
    public IConnectionScope GetConnectionScope( IAcumaticaConnection connection )
    {
        return Common.GetConnectionScope( connection );
    }
}
}
