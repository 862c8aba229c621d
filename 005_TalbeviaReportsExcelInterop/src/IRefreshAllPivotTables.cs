/*
 * Asynchronously refreshes all pivot tables of a Workbook and returns an awaitable Task.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IRefreshAllPivotTables
    {
        Task RefreshAsync(Workbook workbook);
    }
}
