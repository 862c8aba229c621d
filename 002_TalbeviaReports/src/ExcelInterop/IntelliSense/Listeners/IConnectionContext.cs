/*
 * Read-only access to the connection object used in this context.
 */
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IConnectionContext
{
AcumaticaConnection Connection { get; }
}
}
