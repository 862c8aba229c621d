/*
 * Contract for copying a workbook under a chosen formula mode. The copy can go into a new
 * workbook, or into a given file path and be activated there. A third form gives full control over
 * the target, overwriting an existing file, which tabs to include, and a password.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public interface ICopyWorkbook
   {
      Task CopyToNewWorkbookAsync(Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode);

      Task CopyToWorkbookAndActivateAsync(Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode, string targetFilePath);

      Task CopyWorkbookAsync( Workbook sourceWorkbook,
                              CopyWorkbookTarget target,
                              bool overwriteIfExist,
                              CopyWorkbookFormulasMode formulasMode,
                              IReadOnlyCollection<string> tabsToInclude,
                              string password);
   }
}
