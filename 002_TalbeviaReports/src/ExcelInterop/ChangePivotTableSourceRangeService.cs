using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public class ChangePivotTableSourceRangeService : IChangePivotTableSourceRange
    {
        /// <summary>
        /// A new pivot cache over the range is created in the pivot table's workbook and assigned
        /// to the table; the table keeps its layout.
        /// </summary>
        public void Change(PivotTable pivotTable, string rangeReference)
        {
            var workbook = (Workbook)pivotTable.TableRange1.Worksheet.Parent;
            var pivotCache = workbook.PivotCaches().Create(XlPivotTableSourceType.xlDatabase, rangeReference);
            pivotTable.ChangePivotCache(pivotCache);
        }
    }
}
