/*
 * Holds static helpers for Excel workbooks and worksheets, plus the option set kept for each
 * workbook. The tab check reads the active workbook of the Excel application that the service
 * locator resolves, and it matches worksheets and chart sheets by name, ignoring case. The sheet
 * finder matches worksheets by exact name and releases the COM wrappers it skips. It can also add
 * a very hidden sheet at the end while keeping the user's current sheet selected. The cell readers
 * turn a cell's raw value into a boolean, falling back to null or false.
 */
using Autofac;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Convert = System.Convert;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
    public static class WorkbookHelper
    {
        public static bool DoesTabExist(string tab)
        {
            var workbook = ServiceLocator.Container.Resolve<IGetExcelApplication>().Application.ActiveWorkbook;

            // Sheets holds both worksheets and chart sheets, so each item is tested as both types.
            foreach (var worksheet in workbook.Sheets)
            {
                var ws = worksheet as Worksheet;
                if (ws != null && string.Equals(tab, ws.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                var chart = worksheet as Chart;
                if (chart != null && string.Equals(tab, chart.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static Worksheet GetSpecialWorksheet(Workbook workbook, string name, bool createIfNotFound)
        {
            Worksheet ws = null;
            Sheets sheets = workbook.Worksheets;

            foreach (Worksheet wsheet in sheets)
            {
                // This comparison is case-sensitive, unlike the one in DoesTabExist.
                if (wsheet.Name == name)
                {
                    ws = wsheet;
                    break;
                }
                // Sheets that don't match are released at once, while the matching sheet is kept
                // because it is returned.
                new ReleaseComObjectScope(wsheet).Dispose();
            }

            new ReleaseComObjectScope(sheets).Dispose();

            if (ws == null && (createIfNotFound))
            {
                // Adding a sheet makes it active, so the current sheet is saved here and selected
                // again afterwards.
                dynamic activeSheet = workbook.ActiveSheet;
                ws = workbook.Sheets.Add(After: workbook.Sheets[workbook.Sheets.Count]);
                ws.Name = name;
                // A very hidden sheet can't be unhidden from Excel's interface, only from code.
                ws.Visible = XlSheetVisibility.xlSheetVeryHidden;
                activeSheet.Select();
            }
            // Returns null when no sheet matches and creation was not asked for.
            return ws;
        }

        public static bool IsPersonalMacrosWorkbook(this Workbook workbook)
        {
            return workbook.Name.Equals("PERSONAL.XLSB", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class WorkbookOptions
    {
        public bool IgnoreNoMatchRange { get; set; }
        public bool RefreshDataOnOpen { get; set; }
        public bool RefreshExternalDataOnRefresh { get; set; }
        public BalanceSign AccountBalanceSign { get; set; }
        public bool ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm { get; set; }

        public BlankRangesProcessingMode BlankRangesProcessingMode { get; set; }

        public DrilldownSheetDestination DrilldownSheetDestination { get; set; }
        public System.Collections.Concurrent.ConcurrentDictionary<string, GIOption> GIOptions { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, GIOption>();
    };

    public static class WorksheetHelper
    {
        public static bool? ExtractNullableBoolValue(int rowIndex, int colIndex, Worksheet worksheet)
        {
            bool? boolValue = default;
            try
            {
                // An empty cell gives null. A number or text makes the cast fail, and the catch
                // leaves the result null.
                boolValue = (bool?)worksheet.Cells[rowIndex, colIndex].Value2;
            }
            catch
            {
                // Ignore, value will be null anyway
            }
            return boolValue;
        }

        public static bool ExtractBoolValue(int rowIndex, int colIndex, Worksheet worksheet)
        {
            // A missing or non-boolean value reads as false.
            return ExtractNullableBoolValue(rowIndex, colIndex, worksheet) ?? default;
        }
    }
}
