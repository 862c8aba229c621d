/*
 * Hides rows or columns whose cells inside a range are all blank, in one of two modes. Process
 * finds the formula, constant and blank cells of the range, slices them per row or column, and
 * keeps only the slices that test as blank. HideAllBlanks hides every such row or column. The
 * other mode groups runs of adjacent blank slices and hides all but the first of each run, and a
 * run may bridge rows or columns that are already hidden.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Ranges;
using static Talbevia.Reports.ExcelInterop.Ranges.RowsOrColumnsOrientation;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class ProcessBlanksService : IProcessBlanks
    {
        private readonly IDoesRangeOnlyContainBlankValues _doesRangeOnlyContainBlankValues;
        private readonly IGetFormulasConstantsAndBlanks _getFormulasConstantsAndBlanks;
        private readonly ISliceByRowOrColumn _sliceByRowOrColumn;

        public ProcessBlanksService(
            IDoesRangeOnlyContainBlankValues doesRangeOnlyContainBlankValues,
            IGetFormulasConstantsAndBlanks getFormulasConstantsAndBlanks,
            ISliceByRowOrColumn sliceByRowOrColumn)
        {
            _doesRangeOnlyContainBlankValues = doesRangeOnlyContainBlankValues;
            _getFormulasConstantsAndBlanks = getFormulasConstantsAndBlanks;
            _sliceByRowOrColumn = sliceByRowOrColumn;
        }

        public void Process(Range range, BlankRangesProcessingMode blankRangesProcessingMode, RowsOrColumnsOrientation orientation)
        {
            // KeepAllBlanks leaves the sheet untouched and skips every lookup.
            if (blankRangesProcessingMode == BlankRangesProcessingMode.KeepAllBlanks)
                return;

            var formulaConstantsAndBlanks = _getFormulasConstantsAndBlanks.Find(range);
            // A null result from Find ends processing with nothing hidden.
            if (formulaConstantsAndBlanks == null)
                return;

            // The Where is lazy, so the blank test runs on each slice only as the chosen hiding
            // method enumerates it.
            var blankSlicesByRowOrColumn = _sliceByRowOrColumn
                .Slice(formulaConstantsAndBlanks, orientation)
                .Where(rowOrColumn => _doesRangeOnlyContainBlankValues.DoesSatisfy(rowOrColumn));

            // Any mode other than KeepAllBlanks and HideAllBlanks takes the consecutive path.
            if (blankRangesProcessingMode == BlankRangesProcessingMode.HideAllBlanks)
                ProcessHideAllBlanks(orientation, blankSlicesByRowOrColumn);
            else
                ProcessHideConsecutiveBlanks(orientation, blankSlicesByRowOrColumn);
        }

        /// <summary>
        /// Rows[i] and Columns[i] index the whole worksheet, so the indices are absolute sheet
        /// numbers, matching what Range.Row and Range.Column return.
        /// </summary>
        private static Range GetWorksheetRowOrColumn(Worksheet worksheet, int rowOrColumnIndex, RowsOrColumnsOrientation orientation) =>
            orientation == Rows
                ? worksheet.Rows[rowOrColumnIndex]
                : worksheet.Columns[rowOrColumnIndex];

        private static void ProcessHideConsecutiveBlanks(RowsOrColumnsOrientation orientation, IEnumerable<Range> blankSlicesByRowOrColumn)
        {
            // Range.Row and Range.Column give the number of the slice's first row or column.
            int getIndex(Range range) => orientation == Rows ? range.Row : range.Column;

            var consecutiveGroups = new List<List<int>>();

            Range previousSlice = null;
            // Taken from the first slice, it stays null only when there are no slices, and then
            // the final loop has no groups to use it on.
            Worksheet worksheet = null;
            foreach (var slice in blankSlicesByRowOrColumn)
            {
                worksheet ??= slice.Worksheet;

                var sliceIndex = getIndex(slice);
                if (previousSlice == null)
                {
                    consecutiveGroups.Add(new List<int>());
                }
                else
                {
                    var lastSliceInCurrentGroupIndex = getIndex(previousSlice);
                    // Example with blank rows 3, 4 and 7 while rows 5 and 6 are hidden: 4 follows
                    // 3, and 7 joins too because everything between is hidden, giving the group
                    // [3, 4, 7]. If row 5 were visible, 7 would start a new group of its own.
                    if (sliceIndex != lastSliceInCurrentGroupIndex + 1
                        && !AreAllInterimRowsOrColumnsHidden(orientation, slice, lastSliceInCurrentGroupIndex, sliceIndex))
                        consecutiveGroups.Add(new List<int>());
                }

                consecutiveGroups.Last().Add(sliceIndex);
                previousSlice = slice;
            }

            // Skip(1) keeps the first index of each group visible, so a group of one hides
            // nothing.
            foreach (var group in consecutiveGroups)
                foreach (var sliceIndex in group.Skip(1))
                    GetWorksheetRowOrColumn(worksheet, sliceIndex, orientation).Hidden = true;
        }

        private static bool AreAllInterimRowsOrColumnsHidden(RowsOrColumnsOrientation orientation, Range slice, int lastSliceInCurrentGroupIndex, int sliceIndex)
        {
            var allHidden = true;
            var worksheet = slice.Worksheet;

            // Only indices strictly between the two are checked, and the loop stops at the first
            // visible one.
            for (var interimRowOrColumnIndex = lastSliceInCurrentGroupIndex + 1; interimRowOrColumnIndex < sliceIndex; interimRowOrColumnIndex++)
            {
                var interimRowOrColumn = GetWorksheetRowOrColumn(worksheet, interimRowOrColumnIndex, orientation);
                if (!interimRowOrColumn.Hidden)
                {
                    allHidden = false;
                    break;
                }
            }

            return allHidden;
        }

        private static void ProcessHideAllBlanks(RowsOrColumnsOrientation orientation, IEnumerable<Range> byRowOrColumn)
        {
            foreach (var sliceByRowOrColumn in byRowOrColumn)
            {
                var entireRowOrColumn = orientation == Rows
                    ? sliceByRowOrColumn.EntireRow
                    : sliceByRowOrColumn.EntireColumn;
                // Already hidden rows or columns are not written again.
                if (!entireRowOrColumn.Hidden)
                    entireRowOrColumn.Hidden = true;
            }
        }
    }
}
