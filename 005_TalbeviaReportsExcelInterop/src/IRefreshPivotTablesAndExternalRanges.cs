/*
 * Cancellable async refresh of pivot tables and external ranges, with the workbook given by name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop;

public interface IRefreshPivotTablesAndExternalRanges
{
    Task RefreshAsync(string workbookName, CancellationToken cancellationToken);
}
