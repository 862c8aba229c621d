/*
 * Copies a workbook asynchronously under a chosen formulas mode, either into a new workbook, to a
 * target file that is then activated, or through a fully parameterized call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
public interface ICopyWorkbook
{
Task CopyToNewWorkbookAsync( Workbook sourceWorkbook , CopyWorkbookFormulasMode formulasMode );
Task CopyToWorkbookAndActivateAsync( Workbook sourceWorkbook , CopyWorkbookFormulasMode formulasMode , string targetFilePath );
/// <summary>
/// Fully parameterized variant taking an overwrite flag, the tab names to include and a password,
/// and returning the resulting Workbook.
/// </summary>
Task< Workbook > CopyWorkbookAsync( Workbook sourceWorkbook , string targetFilePath , bool overwriteIfExist , CopyWorkbookFormulasMode formulasMode , IEnumerable< string > tabsToInclude , string password );
}
}
