/*
 * Adds a name that refers to the given Range, scoped, as the method name says, to that range's own
 * worksheet.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IAddNamedReferenceToRange
{
    void AddToOwnWorksheet(Range refersTo, string name);
}
