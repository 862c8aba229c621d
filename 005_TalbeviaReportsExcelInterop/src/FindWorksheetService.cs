/*
 * Resolves worksheets of a workbook by name, by index or by a list of tab names, matching names
 * case-insensitively. Find returns null when nothing matches, while the Get overloads throw
 * instead. FindWorksheets runs its enumeration through the corrupted-state handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindWorksheetService : IFindWorksheet
    {
        private readonly IHandleProcessCorruptedState _handleProcessCorruptedState;

        public FindWorksheetService(IHandleProcessCorruptedState handleProcessCorruptedState)
        {
            _handleProcessCorruptedState = handleProcessCorruptedState;
        }

        public Microsoft.Office.Interop.Excel.Worksheet Find(Microsoft.Office.Interop.Excel.Workbook workbook, string name)
        {
            // OfType skips items that are not Worksheet. When two sheets differ only in case, the
            // first in collection order wins.
            return workbook.Worksheets.OfType<Microsoft.Office.Interop.Excel.Worksheet>().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public Microsoft.Office.Interop.Excel.Worksheet Get(Microsoft.Office.Interop.Excel.Workbook workbook, string name)
        {
            return Find(workbook, name) ?? throw new NoWorksheetWithNameExistsInWorkbookException(workbook.Name, name);
        }

        public Microsoft.Office.Interop.Excel.Worksheet Get(Microsoft.Office.Interop.Excel.Workbook workbook, int index)
        {
            // Compares each sheet's Index property, not its position in the enumeration.
            return workbook.Worksheets.OfType<Microsoft.Office.Interop.Excel.Worksheet>().FirstOrDefault(x => x.Index == index) ?? throw new NoWorksheetWithIndexExistsInWorkbookException(workbook.Name, index);
        }

        public IReadOnlyCollection<Microsoft.Office.Interop.Excel.Worksheet> FindWorksheets(Microsoft.Office.Interop.Excel.Workbook workbook, IReadOnlyCollection<string> tabsToProcess)
        {
            return _handleProcessCorruptedState.Try(() =>
            {
                // An empty tab list means every worksheet is returned.
                if (tabsToProcess.Count == 0)
                {
                    return workbook.Worksheets.Cast<Microsoft.Office.Interop.Excel.Worksheet>().ToArray();
                }

                // Results keep workbook order, not tabsToProcess order, and duplicate tab names do
                // not repeat a sheet. For example, tabs "data" and "DATA" return the Data sheet
                // once.
                return workbook.Worksheets.Cast<Microsoft.Office.Interop.Excel.Worksheet>().Where(sheet => tabsToProcess.Contains(sheet.Name, StringComparer.OrdinalIgnoreCase)).ToArray();
            });
        }
    }
}
