/*
 * Formula handling for a workbook copy: keep all formulas, strip only Talbevia formulas, or strip
 * all of them.
 */
namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public enum CopyWorkbookFormulasMode
   {
      KeepFormulas = 0,
      RemoveTalbeviaFormulas = 1,
      RemoveAllFormulas = 2
   }
}
