/*
 * Asynchronously reapplies every filter of the given Workbook and returns a Task to await.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IReapplyAllFilters
    {
        Task ReapplyAsync(Workbook workbook);
    }
}
