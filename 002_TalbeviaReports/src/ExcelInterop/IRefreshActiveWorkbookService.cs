/*
 * Asynchronously refreshes the active workbook, keeping or clearing the cache, with an optional
 * cancellation token that defaults to null.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop
{
public interface IRefreshActiveWorkbookService
{
Task RefreshActiveWorkbookAsync( CacheClearingBehavior cacheClearingBehavior , CancellationToken? token = null );
}
}
