/*
 * Looks up worksheets in a workbook by name or by position. Find returns null on a miss and Get
 * throws.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindWorksheetService : IFindWorksheet
    {
        public Worksheet? Find(Workbook workbook, string name)
        {
            // Names are compared ordinally ignoring case, so "Sheet1" matches "SHEET1". The first
            // match in collection order wins, and OfType skips any item that is not a Worksheet.
            return workbook.Worksheets
                .OfType<Worksheet>()
                .Where(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        }

        public Worksheet Get(Workbook workbook, string name)
        {
            return Find(workbook, name)
                ?? throw new NoWorksheetWithNameExistsInWorkbookException(workbook.Name, name);
        }

        public Worksheet Get(Workbook workbook, int index)
        {
            // The index is Excel's 1-based sheet position and is compared against each sheet's
            // Index property. A miss throws with the workbook name and the index.
            return workbook.Worksheets
                .OfType<Worksheet>()
                .Where(x => x.Index == index)
                .FirstOrDefault()
                ?? throw new NoWorksheetWithIndexExistsInWorkbookException(workbook.Name, index);
        }
    }
}
