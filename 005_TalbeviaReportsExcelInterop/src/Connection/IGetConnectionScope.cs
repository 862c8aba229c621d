/*
 * Maps a connection to its IConnectionScope, the per-connection holder of the Autofac context and
 * the function result cache.
 */
namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IGetConnectionScope
{
    IConnectionScope GetConnectionScope(IAcumaticaConnection connection);
}
