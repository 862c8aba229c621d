/*
 * Looks up workbook options either from an Excel range or by workbook name.
 */
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings.Options
{
   public interface IGetWorkbookOptions
   {
      WorkbookOptions GetWorkbookOptions(Range range);
      WorkbookOptions GetWorkbookOptions(string workbookName);
   }
}
