/*
 * Locates worksheets in a workbook by name, by index, or as a set for a collection of tab names.
 * Find and Get share the same name-based signature.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IFindWorksheet
{
    Worksheet Find(
        Workbook workbook,
        string name);

    Worksheet Get(
        Workbook workbook,
        string name);

    Worksheet Get(
        Workbook workbook,
        int index);

    /// <summary>
    /// Takes a collection of tab names and returns a read-only collection of the matching Worksheet
    /// objects.
    /// </summary>
    IReadOnlyCollection<Worksheet> FindWorksheets(
        Workbook workbook,
        IReadOnlyCollection<string> tabsToProcess);
}
