/*
 * Asynchronously unhides all rows and columns on one worksheet.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public interface IUnhideAllRowsAndColumnsOnWorksheet
{
Task UnhideAllOnWorksheetAsync( Worksheet worksheet );
}
}
