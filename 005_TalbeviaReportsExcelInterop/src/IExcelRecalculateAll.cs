/*
 * Cancellable async start of a full recalculation; the method name says begin, not wait for
 * completion.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IExcelRecalculateAll
    {
        Task BeginRecalculationAsync(
            CancellationToken cancellationToken);
    }
}
