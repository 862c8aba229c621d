/*
 * Three copy options for formulas: keep them, remove a specific subset, or remove them all.
 */
namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
public enum CopyWorkbookFormulasMode
{
KeepFormulas,
RemoveTalbeviaFormulas,
RemoveAllFormulas,
}
}
