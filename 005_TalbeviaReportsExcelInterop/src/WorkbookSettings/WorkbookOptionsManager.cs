using System;
using System.Collections.Concurrent;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
    /// <summary>
    /// Keeps each open workbook's options by workbook name and stores them in the workbook's very
    /// hidden options sheet: row 1 the workbook options (flags as booleans, enums as their stored
    /// numbers), then one row a generic inquiry option (connection ID, inquiry, refresh mode, smart
    /// refresh field, key fields joined by commas, load entire inquiry).
    /// </summary>
    public class WorkbookOptionsManager : IWorkbookOptionsManager
    {
        private const string _optionsWorksheetName = "TalbeviaReportsOptions";

        private readonly ConcurrentDictionary<string, WorkbookOptions> _options =
            new ConcurrentDictionary<string, WorkbookOptions>(StringComparer.OrdinalIgnoreCase);

        public void PresetOptionsFromLoadedWorkbook(Workbook workbook, string workbookNameAfterSave, Workbook sourceWorkbook)
        {
            var source = GetWorkbookOptions(sourceWorkbook.Name);
            var copy = new WorkbookOptions
            {
                IgnoreNoMatchRange = source.IgnoreNoMatchRange,
                RefreshDataOnOpen = source.RefreshDataOnOpen,
                RefreshExternalDataOnRefresh = source.RefreshExternalDataOnRefresh,
                AccountBalanceSign = source.AccountBalanceSign,
                ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm = source.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm,
                BlankRangesProcessingMode = source.BlankRangesProcessingMode,
                DrilldownSheetDestination = source.DrilldownSheetDestination,
            };
            foreach (var giOption in source.GIOptions)
            {
                copy.GIOptions[giOption.Key] = giOption.Value;
            }

            _options[workbookNameAfterSave] = copy;
        }

        public void LoadOptionsFromWorkbook(Workbook workbook)
        {
            var options = new WorkbookOptions();
            var worksheet = WorkbookHelper.GetSpecialWorksheet(workbook, _optionsWorksheetName, false);

            if (worksheet != null)
            {
                options.IgnoreNoMatchRange = WorksheetHelper.ExtractBoolValue(1, 1, worksheet);
                options.RefreshDataOnOpen = WorksheetHelper.ExtractBoolValue(1, 2, worksheet);
                options.RefreshExternalDataOnRefresh = WorksheetHelper.ExtractBoolValue(1, 3, worksheet);
                options.AccountBalanceSign = (BalanceSign)ReadNumber(worksheet, 1, 4);
                options.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm = WorksheetHelper.ExtractBoolValue(1, 5, worksheet);
                options.BlankRangesProcessingMode = (BlankRangesProcessingMode)ReadNumber(worksheet, 1, 6);
                options.DrilldownSheetDestination = (DrilldownSheetDestination)ReadNumber(worksheet, 1, 7);

                for (var row = 2; Guid.TryParse(ReadText(worksheet, row, 1), out var connectionId); row++)
                {
                    var keyFields = ReadText(worksheet, row, 5);
                    var giOption = new GIOption
                    {
                        ConnectionID = connectionId,
                        Name = ReadText(worksheet, row, 2),
                        RefreshMode = (InquiryRefreshMode)ReadNumber(worksheet, row, 3),
                        SmartRefreshField = ReadText(worksheet, row, 4),
                        KeyFields = string.IsNullOrEmpty(keyFields) ? Array.Empty<string>() : keyFields.Split(','),
                        ShouldLoadEntireInquiryAndFilterLocally = WorksheetHelper.ExtractBoolValue(row, 6, worksheet),
                    };
                    options.GIOptions[giOption.Key] = giOption;
                }
            }

            _options[workbook.Name] = options;
        }

        public WorkbookOptions GetWorkbookOptions(string workbookName) =>
            _options.GetOrAdd(workbookName, _ => new WorkbookOptions());

        public void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options)
        {
            _options[workbook.Name] = options;

            var worksheet = WorkbookHelper.GetSpecialWorksheet(workbook, _optionsWorksheetName, true);
            worksheet.Cells.Clear();

            WriteRow(worksheet, 1, options.IgnoreNoMatchRange, options.RefreshDataOnOpen, options.RefreshExternalDataOnRefresh,
                (int)options.AccountBalanceSign, options.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm,
                (int)options.BlankRangesProcessingMode, (int)options.DrilldownSheetDestination);

            var row = 2;
            foreach (var giOption in options.GIOptions.Values)
            {
                WriteRow(worksheet, row++, giOption.ConnectionID.ToString(), giOption.Name, (int)giOption.RefreshMode,
                    giOption.SmartRefreshField, string.Join(",", giOption.KeyFields ?? Array.Empty<string>()),
                    giOption.ShouldLoadEntireInquiryAndFilterLocally);
            }
        }

        private static void WriteRow(Worksheet worksheet, int row, params object[] values)
        {
            for (var column = 1; column <= values.Length; column++)
            {
                worksheet.Cells[row, column].Value2 = values[column - 1];
            }
        }

        private static string ReadText(Worksheet worksheet, int row, int column) =>
            Convert.ToString(worksheet.Cells[row, column].Value2);

        private static int ReadNumber(Worksheet worksheet, int row, int column) =>
            int.TryParse(ReadText(worksheet, row, column), out var number) ? number : 0;
    }
}
