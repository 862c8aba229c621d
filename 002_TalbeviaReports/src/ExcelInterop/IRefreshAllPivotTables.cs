/*
 * Asynchronously refreshes the pivot tables of the given workbook.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IRefreshAllPivotTables
{
Task RefreshAsync( Workbook workbook );
}
}
