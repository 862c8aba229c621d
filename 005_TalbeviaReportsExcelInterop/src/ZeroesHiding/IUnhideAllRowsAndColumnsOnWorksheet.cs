/*
 * Asynchronously unhides the hidden rows and columns on a single worksheet.
 */
using System.Threading.Tasks;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IUnhideAllRowsAndColumnsOnWorksheet
   {
      Task UnhideAllOnWorksheetAsync(Worksheet worksheet);
   }
}
