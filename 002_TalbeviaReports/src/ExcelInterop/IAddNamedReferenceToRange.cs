/*
 * Adds a name that refers to the given range, scoped to that range's worksheet.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IAddNamedReferenceToRange
{
void AddToOwnWorksheet( Range refersTo , string name );
}
}
