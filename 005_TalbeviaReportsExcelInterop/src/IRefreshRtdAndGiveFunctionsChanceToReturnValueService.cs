/*
 * Cancellable async refresh of RTD that takes only a token and no workbook.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop;

public interface IRefreshRtdAndGiveFunctionsChanceToReturnValueService
{
    Task RefreshAsync(CancellationToken cancellationToken);
}
