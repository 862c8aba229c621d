/*
 * Asynchronously resets the scope of one connection and returns a Task to await.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IResetConnectionScope
{
    Task ResetAsync(IAcumaticaConnection connection);
}
