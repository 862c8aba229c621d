/*
 * Checks whether the active Excel workbook holds a worksheet or chart sheet with a given name.
 */
using Microsoft.Office.Interop.Excel;





namespace Talbevia.Reports

{
    internal static class WorkbookHelper

    {

        public static bool DoesTabExist(string tab)

        {

            foreach (var sheetRef in Common.ExcelApplication.ActiveWorkbook.Sheets)

            {

                if (sheetRef is Worksheet sheet)

                {

                    // The comparison is ordinal and case-sensitive, so "Sheet1" does not match
                    // "sheet1"; other sheet types are skipped.
                    if (tab == sheet.Name) return true;

                }

                else if (sheetRef is Chart chart)

                {

                    if (tab == chart.Name) return true;

                }

            }



            return false;

        }

    }

}
