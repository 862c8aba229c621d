/*
 * Clears one connection's cache by asking IGetConnectionScope for that connection's scope and
 * calling ClearCache on it; no state is kept between calls.
 */
namespace Talbevia.Reports.Connection
{
public class ClearConnectionCacheService : IClearConnectionCache
{
    private readonly IGetConnectionScope _getConnectionScope;

    public ClearConnectionCacheService( IGetConnectionScope getConnectionScope )
    {
        _getConnectionScope = getConnectionScope;
    }

    public void ResetConnectionCache( AcumaticaConnection connection )
    {
        _getConnectionScope
            .GetConnectionScope( connection )
            .ClearCache();
    }
}
}
