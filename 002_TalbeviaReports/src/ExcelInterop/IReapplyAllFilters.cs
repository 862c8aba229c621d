/*
 * Asynchronously reapplies all filters in the given workbook.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IReapplyAllFilters
{
Task ReapplyAsync( Workbook workbook );
}
}
