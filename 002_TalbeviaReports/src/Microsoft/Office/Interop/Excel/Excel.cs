using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.CSharp.RuntimeBinder;

/*
    Source: https://github.com/OfficeDev/VBA-content/blob/live/docs/excel/reference/enum/xlsourcetype.md
*/

namespace Microsoft.Office.Interop.Excel
{
    //
    // Summary:
    //     Specifies the version of PivotTables to create.
    public enum XlPivotTableVersionList
    {
        //
        // Summary:
        //     Use the newest version provided with the version of Excel currently running.
        xlPivotTableVersionCurrent = -1,
        //
        // Summary:
        //     Microsoft Office Excel 2010 (14.0).
        xlPivotTableVersion14 = 4,
        //
        // Summary:
        //     Microsoft Office Excel 2007 (12.0).
        xlPivotTableVersion12 = 3,
        //
        // Summary:
        //     Microsoft Office Excel 2003 (11.0).
        xlPivotTableVersion11 = 2,
        //
        // Summary:
        //     Microsoft Office Excel 2002 (10.0).
        xlPivotTableVersion10 = 1,
        //
        // Summary:
        //     Microsoft Office Excel 2000.
        xlPivotTableVersion2000 = 0
    }
    //
    // Summary:
    //     Specifies the reference style.
    public enum XlReferenceStyle
    {
        //
        // Summary:
        //     Use A1-style references.
        xlA1 = 1,
        //
        // Summary:
        //     Use R1C1-style references.
        xlR1C1 = -4150
    }



    /// <summary>
    /// The numeric values are what the host receives, so they must match its own values exactly.
    /// </summary>
    public enum XlSheetVisibility
    {
        //
        // Summary:
        //     The sheet is visible.
        xlSheetVisible = -1,
        //
        // Summary:
        //     The sheet is hidden, but the user can unhide it by choosing Sheet from the Format
        //     menu.
        xlSheetHidden = 0,
        //
        // Summary:
        //     The sheet is very hidden / inaccessible to the user. The only way to unhide the sheet
        //     is programmatically.
        xlSheetVeryHidden = 2
    }
    //
    // Summary:
    //     Specifies how text data should be handled during a sort operation.
    public enum XlSortDataOption
    {
        //
        // Summary:
        //     Sorts text data as text only.
        xlSortNormal = 0,
        //
        // Summary:
        //     Converts text to numbers. To be converted, text data must meet the following criteria:
        //     It must be aligned to the left, and it must contain only numbers, with an optional
        //     decimal point, currency symbol, or exponent.
        xlSortTextAsNumbers = 1
    }

    //
    // Summary:
    //     Specifies the sort method.
    public enum XlSortMethod
    {
        /// <summary>
        /// No Summary is given here. These values pass straight through to the host, so xlPinYin is
        /// 1 and xlStroke is 2, and any other integer cast to XlSortMethod reaches the host
        /// unchanged.
        /// </summary>
        xlPinYin = 1,
        xlStroke = 2
    }

    //
    // Summary:
    //     Specifies what sorting options, such as sorting by cell color, font color or conditional
    //     formatting icon, is applied to what values in the PivotTable.
    public enum XlSortOn
    {
        //
        // Summary:
        //     Sorts by cell values.
        xlSortOnValues = 0,
        //
        // Summary:
        //     Sorts by cell color.
        xlSortOnCellColor = 1,
        //
        // Summary:
        //     Sorts by font color.
        xlSortOnFontColor = 2,
        //
        // Summary:
        //     Sorts by conditional formatting icon.
        xlSortOnIcon = 3
    }

    //
    // Summary:
    //     Specifies the order to sort by.
    public enum XlSortOrder
    {
        //
        // Summary:
        //     Sorts from lowest number to highest number.
        xlAscending = 1,
        //
        // Summary:
        //     Sorts from highest number to lowest number.
        xlDescending = 2
    }

    //
    // Summary:
    //     Specifies whether to sort rows or columns.
    public enum XlSortOrientation
    {
        //
        // Summary:
        //     Sort by rows.
        xlSortRows = 2,
        //
        // Summary:
        //     Sort by columns.
        xlSortColumns = 1
    }


    //
    // Summary:
    //     Specifies the source object.
    public enum XlSourceType
    {
        //
        // Summary:
        //     A workbook.
        xlSourceWorkbook = 0,
        //
        // Summary:
        //     A single worksheet.
        xlSourceSheet = 1,
        //
        // Summary:
        //     A range selected for printing.
        xlSourcePrintArea = 2,
        //
        // Summary:
        //     A range to which AutoFilter has been applied.
        xlSourceAutoFilter = 3,
        //
        // Summary:
        //     A range of cells.
        xlSourceRange = 4,
        //
        // Summary:
        //     A chart.
        xlSourceChart = 5,
        //
        // Summary:
        //     A PivotTable report.
        xlSourcePivotTable = 6,
        //
        // Summary:
        //     A query table.
        xlSourceQuery = 7
    }
    
    //
    // Summary:
    //     Indicates whether Microsoft Excel should try to figure out whether the first row
    //     of a range should be used as the headers.
    public enum XlYesNoGuess
    {
        //
        // Summary:
        //     Microsoft Excel tries to figure out whether there are headers.
        xlGuess = 0,
        //
        // Summary:
        //     Microsoft Excel should not use the first row for headers.
        xlNo = 2,
        //
        // Summary:
        //     Microsoft Excel should use the first row for headers.
        xlYes = 1
    }

}
