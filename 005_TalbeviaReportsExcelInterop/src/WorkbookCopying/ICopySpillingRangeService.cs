/*
 * Contract that removes a dynamic array formula, described by a SpillInfo, from a workbook and
 * returns a string.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public interface ICopySpillingRangeService
   {
      string RemoveDynamicArrayFormula(Workbook workbook, SpillInfo spillInfo);
   }
}
