/*
 * Awaits the end of Excel calculation; RtdRefreshBehavior chooses whether RTD data is refreshed,
 * and the wait can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop;

public interface IEnsureCalculationFinished
{
    Task EnsureAsync(
        RtdRefreshBehavior rtdRefreshBehavior,
        CancellationToken cancellationToken);
}
