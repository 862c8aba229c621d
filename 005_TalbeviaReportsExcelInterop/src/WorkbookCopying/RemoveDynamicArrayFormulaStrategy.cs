/*
 * Strategy choice for removing dynamic array formulas: inline the matrix value or use a separate
 * worksheet.
 */
namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public enum RemoveDynamicArrayFormulaStrategy
   {
      InlineMatrixValue = 1,
      SeparateWorksheet = 2
   }
}
