/*
 * Replaces the spilled result of a dynamic array with a static formula that still yields the same
 * values. RemoveDynamicArrayFormula asks DetectFormulaRemoveStrategy whether the values fit in an
 * inline array constant. If they fit, it returns that constant as a formula. Otherwise it reserves
 * columns on a hidden worksheet, writes the values there through Copy, and returns a formula that
 * references the copy. Each hidden sheet keeps its count of used columns in A1, so later calls on
 * the same workbook place their copies to the right of earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.Core.Util;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public class CopySpillingRangeService : ICopySpillingRangeService
    {
        /// <summary>
        /// Serves as the limit for both the cell count and the length of the joined matrix text;
        /// reaching it in either case sends the values to a hidden worksheet.
        /// </summary>
        private const int _maxFormulaContentLength = 8189;
        /// <summary>
        /// Limit on the formatted text of a single cell, including whatever the string extensions
        /// add.
        /// </summary>
        private const int _maxStringValueLength = 255;
        /// <summary>
        /// Column count of one worksheet; a hidden sheet never gets more columns allocated than
        /// this.
        /// </summary>
        private const int _maxColumnsCount = 16384;
        /// <summary>
        /// Base sheet name; the run number 1, 2, … is appended to it.
        /// </summary>
        private const string _hiddenWorksheetNameWithRemovedDynamicArrayContents =
            "TalbeviaCopiedDynamicArray";

        private readonly IFindWorksheet _findWorksheet;
        private readonly IAddWorksheet _addWorksheet;

        public CopySpillingRangeService(
            IFindWorksheet findWorksheet,
            IAddWorksheet addWorksheet)
        {
            _findWorksheet = findWorksheet;
            _addWorksheet = addWorksheet;
        }

        /// <summary>
        /// Returns formula text that can replace the dynamic array formula, either an inline
        /// constant such as ={1,2;3,4} or a reference into a hidden sheet.
        /// </summary>
        public string RemoveDynamicArrayFormula(Workbook workbook, SpillInfo spillInfo)
        {
            var (removeFormulaStrategy, spillingRangeColumnsCount, matrixValue) = DetectFormulaRemoveStrategy(spillInfo.SpillingToRange);
            if (removeFormulaStrategy == RemoveDynamicArrayFormulaStrategy.InlineMatrixValue)
            {
                return $"={{{matrixValue}}}";
            }

            var (hiddenWorksheet, spillingToRangeColumn) = GetOrAddHiddenWorksheet(workbook, spillingRangeColumnsCount);

            // Data starts in row 2 because row 1 of column A holds the allocation counter; e.g. a
            // 4×3 spill given column 5 lands in E2:G5.
            var spillingToRangeSizedDestinationRange = hiddenWorksheet.Range[
                hiddenWorksheet.Cells[2, spillingToRangeColumn],
                hiddenWorksheet.Cells[spillInfo.SpillingToRange.Rows.Count + 1, spillingToRangeColumn + spillInfo.SpillingToRange.Columns.Count - 1]];

            var spillingToRangeCopy = Copy(spillInfo, spillingToRangeSizedDestinationRange);

            // The address is in A1 style and quoted with the sheet name, e.g.
            // ='TalbeviaCopiedDynamicArray1'!$A$2:$C$5.
            return $"='{hiddenWorksheet.Name}'!{spillingToRangeCopy.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}";
        }

        /// <summary>
        /// Walks the hidden sheets 1, 2, … and creates any that are missing, stopping at the first
        /// sheet whose used columns plus the needed ones still fit in 16384. It then advances that
        /// sheet's A1 counter and returns the first free column.
        /// </summary>
        private (Worksheet hiddenWorksheet, int column) GetOrAddHiddenWorksheet(Workbook workbook, int spillingRangeColumnsCount)
        {
            Worksheet hiddenWorksheet;
            int dynamicArrayValue;

            var copyDynamicArrayRunNr = 0;
            do
            {
                copyDynamicArrayRunNr++;
                var hiddenSheetName = _hiddenWorksheetNameWithRemovedDynamicArrayContents + copyDynamicArrayRunNr;

                hiddenWorksheet = _findWorksheet.Find(workbook, hiddenSheetName) 
                    ?? AddHiddenWorksheet(workbook, hiddenSheetName);

                var dynamicArrayCounterCell = hiddenWorksheet.Range["A1"];

                // A new sheet has an empty A1, which counts as zero used columns.
                dynamicArrayValue = dynamicArrayCounterCell.Value2 == null
                    ? 0
                    : (int)dynamicArrayCounterCell.Value2;

                //note 02.08.2022: Checking if spillingRangeColumnsCount amount of columns are enough on the destination worksheet. 
                // If not then we insert data to next copyDynamicArrayRunNr worksheet:
            }
            while (dynamicArrayValue + spillingRangeColumnsCount > _maxColumnsCount);

            // E.g. A1 = 10 and 3 needed columns give column 11, and A1 becomes 13, so the next
            // copy starts at column 14.
            var columnForTheSpillingToRange = dynamicArrayValue + 1;
            hiddenWorksheet.Range["A1"].Value2 = dynamicArrayValue + spillingRangeColumnsCount;

            return (hiddenWorksheet, columnForTheSpillingToRange);
        }

        private Worksheet AddHiddenWorksheet(Workbook workbook, string hiddenSheetName)
        {
            return _addWorksheet.AddToWorkbook(workbook, hiddenSheetName, XlSheetVisibility.xlSheetHidden);
        }

        /// <summary>
        /// Builds the array-constant text row by row, with commas between cells and semicolons
        /// between rows. It bails out to SeparateWorksheet as soon as a limit is reached, and
        /// returns the column count in every case because the hidden-sheet path needs it.
        /// </summary>
        public static (RemoveDynamicArrayFormulaStrategy removeFormulaStrategy, int spillingRangeColumnsCount, string matrixValue) DetectFormulaRemoveStrategy(Range spillingToRange)
        {
            var rowsCount = spillingToRange.Rows.Count;
            var columnsCount = spillingToRange.Columns.Count;
            // Checked before reading any values, so large ranges never fetch their contents; e.g.
            // 129×64 = 8256 cells go straight to a hidden sheet.
            if (rowsCount * columnsCount >= _maxFormulaContentLength)
            {
                return (RemoveDynamicArrayFormulaStrategy.SeparateWorksheet, columnsCount, null);
            }

            // A single-cell range gives a scalar Value2; the matrix form holds it at [1, 1].
            object[,] rawSpillingValues = spillingToRange.GetValue2AsMatrix();

            var valueList = new List<List<string>>(rowsCount);
            for (var rowNr = 1; rowNr <= rowsCount; rowNr++)
            {
                var valueRowList = new List<string>(columnsCount);
                for (var columnNr = 1; columnNr <= columnsCount; columnNr++)
                {
                    var rawCellValue = rawSpillingValues[rowNr, columnNr];

                    // Empty cells become empty entries. Numbers use "G" with the invariant
                    // culture, so a decimal separator cannot collide with the comma that separates
                    // entries.
                    var cellValueExcelFormattedString = rawCellValue switch
                    {
                        null => string.Empty,
                        string stringCellValue => stringCellValue.EscapeDoubleQuotesForExcel().ToDoubleQuoted(),
                        IFormattable formattableCellValue => formattableCellValue.ToString("G", System.Globalization.CultureInfo.InvariantCulture),
                        _ => rawCellValue.ToString()
                    };
                    if (cellValueExcelFormattedString.Length > _maxStringValueLength)
                    {
                        return (RemoveDynamicArrayFormulaStrategy.SeparateWorksheet, columnsCount, null);
                    }

                    valueRowList.Add(cellValueExcelFormattedString);
                }
                valueList.Add(valueRowList);
            }

            // E.g. rows [1,2] and [3,4] join to "1,2;3,4".
            var matrixValue = valueList
                .Select(row => row.JoinBy(","))
                .JoinBy(";");

            if (matrixValue.Length >= _maxFormulaContentLength)
            {
                return (RemoveDynamicArrayFormulaStrategy.SeparateWorksheet, columnsCount, null);
            }

            return (RemoveDynamicArrayFormulaStrategy.InlineMatrixValue, columnsCount, matrixValue);
        }

        /// <summary>
        /// Writes a transformed copy of the source's Value2 in one assignment; the caller sizes the
        /// destination to match the source.
        /// </summary>
        public static Range Copy(SpillInfo spillInfo, Range destinationRange)
        {
            destinationRange.Value2 = CopyRangeValuesPreservingFormatting(spillInfo.SpillingToRange.Value2);

            return destinationRange;
        }

        /// <summary>
        /// Handles both shapes of Value2: a single cell gives a scalar, and larger ranges give a
        /// 2-D array.
        /// </summary>
        public static object CopyRangeValuesPreservingFormatting(object rangeValue)
        {
            if (!(rangeValue is object[,] rangeValues))
            {
                return CopyCellValuePreservingFormatting(rangeValue);
            }

            // Excel returns 1-based arrays, so each upper bound equals the length and can be
            // passed as the size below.
            var row1Nr = rangeValues.GetLowerBound(0);
            var rowsCount = rangeValues.GetUpperBound(0);
            var column1Nr = rangeValues.GetLowerBound(1);
            var columnsCount = rangeValues.GetUpperBound(1);

            // The copy keeps the source's lower bounds, so both arrays use the same indexes.
            var spillingRangeValuesCopy = (object[,])Array.CreateInstance(typeof(object), new[] { rowsCount, columnsCount }, new[] { row1Nr, column1Nr });
            for (var rowNr = row1Nr; rowNr <= rowsCount; rowNr++)
            {
                for (var columnNr = column1Nr; columnNr <= columnsCount; columnNr++)
                {
                    var cellValue = rangeValues[rowNr, columnNr];

                    spillingRangeValuesCopy[rowNr, columnNr] = CopyCellValuePreservingFormatting(cellValue);
                }
            }

            return spillingRangeValuesCopy;
        }

        /// <summary>
        /// When the predicate holds, a leading apostrophe makes Excel store the value as text
        /// instead of reinterpreting it on write.
        /// </summary>
        public static object CopyCellValuePreservingFormatting(object cellValue)
        {
            return cellValue.IsNumberOrPeriodStoredAsTextOrFormulaText()
                ? $"'{cellValue}"
                : cellValue;
        }
    }
}
