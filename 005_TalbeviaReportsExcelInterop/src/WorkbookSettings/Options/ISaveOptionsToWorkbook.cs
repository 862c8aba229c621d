/*
 * Contract that writes a WorkbookOptions value into a given workbook.
 */
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings.Options
{
   public interface ISaveOptionsToWorkbook
   {
      void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options);
   }
}
