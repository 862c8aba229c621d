/*
 * Contract for per-workbook options. Options are preset from a source workbook under the name a
 * workbook will have after saving, loaded from a workbook, looked up by workbook name, and saved
 * back.
 */
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
   public interface IWorkbookOptionsManager
   {
      void PresetOptionsFromLoadedWorkbook(Workbook workbook, string workbookNameAfterSave, Workbook sourceWorkbook);
      void LoadOptionsFromWorkbook(Workbook workbook);
      WorkbookOptions GetWorkbookOptions(string workbookName);
      void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options);
   }
}
