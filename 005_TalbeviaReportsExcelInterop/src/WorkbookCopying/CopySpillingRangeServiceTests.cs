using System;
using System.Linq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    [TestClass]
    public class CopySpillingRangeServiceTests
    {
        private readonly Mock<Range> _spillingToRange = new Mock<Range>();

        private readonly Mock<Range> _spillingToRangeRows = new Mock<Range>();
        private readonly Mock<Range> _spillingToRangeColumns = new Mock<Range>();

        /// <summary>
        /// MSTest makes a new instance for every test, so this wiring is fresh each time and counts
        /// set in one test do not carry over to another.
        /// </summary>
        public CopySpillingRangeServiceTests()
        {
            _spillingToRange.SetupGet(x => x.Rows).Returns(_spillingToRangeRows.Object);
            _spillingToRange.SetupGet(x => x.Columns).Returns(_spillingToRangeColumns.Object);
        }

        [TestMethod]
        public void DetectTalbeviaFormulaRemoveStrategy__When_Range_Size_Exceeds_Limit__Returns_Separate_Worksheet_Strategy()
        {
            // 129 × 64 = 8256 cells, at or above 8189, so the method returns before Value2 is ever
            // read.
            _spillingToRangeRows.SetupGet(x => x.Count).Returns(129);
            _spillingToRangeColumns.SetupGet(x => x.Count).Returns(64);

            CopySpillingRangeService
                .DetectFormulaRemoveStrategy(_spillingToRange.Object).removeFormulaStrategy
                .Should().Be(RemoveDynamicArrayFormulaStrategy.SeparateWorksheet);
        }

        [TestMethod]
        public void DetectTalbeviaFormulaRemoveStrategy__When_Single_Value_Length_Exceeds_Limit__Returns_Separate_Worksheet_Strategy()
        {
            _spillingToRangeRows.SetupGet(x => x.Count).Returns(256);
            _spillingToRangeColumns.SetupGet(x => x.Count).Returns(32);

            // The single value is 256 characters long, over the 255-character per-cell limit.
            _spillingToRange.SetupGet(x => x.Value2).Returns(
                new object[,]
                {
                    { string.Concat(Enumerable.Repeat("1", 256)) }
                });

            CopySpillingRangeService
                .DetectFormulaRemoveStrategy(_spillingToRange.Object).removeFormulaStrategy
                .Should().Be(RemoveDynamicArrayFormulaStrategy.SeparateWorksheet);
        }

        [TestMethod]
        public void DetectTalbeviaFormulaRemoveStrategy__When_Matrix_Value_Length_Exceeds_Limit__Returns_Separate_Worksheet_Strategy()
        {
            // 255 × 8 = 2040 cells, well under the cell limit, so only the text length can decide
            // the result.
            var rowsCount = 255;
            var columnsCount = 8;

            _spillingToRangeRows.SetupGet(x => x.Count).Returns(rowsCount);
            _spillingToRangeColumns.SetupGet(x => x.Count).Returns(columnsCount);

            var value2 = (object[,])Array.CreateInstance(typeof(object), new[] { rowsCount, columnsCount }, new[] { 1, 1 });
            for (int i = 1; i <= rowsCount; i++)
            {
                for (int j = 1; j <= columnsCount; j++)
                {
                    value2[i, j] = "1";
                }
            }
            // If each string gains two quote characters, the text is 2039×3 + 33 + 255×7 commas +
            // 254 semicolons = 8189, exactly the limit.
            value2[rowsCount, columnsCount] = "0123456789012345678901234567890"; // 31 characters

            _spillingToRange.SetupGet(x => x.Value2).Returns(value2);

            CopySpillingRangeService
                .DetectFormulaRemoveStrategy(_spillingToRange.Object).removeFormulaStrategy
                .Should().Be(RemoveDynamicArrayFormulaStrategy.SeparateWorksheet);
        }

        [TestMethod]
        public void DetectTalbeviaFormulaRemoveStrategy__When_Matrix_Value_Length_Is_Within_Limit__Returns_Inline_Matrix_Value_Strategy()
        {
            // 32 × 32 = 1024 one-character values; even quoted, the text is 3072 + 992 commas + 31
            // semicolons = 4095, within the limit.
            var rowsCount = 32;
            var columnsCount = 32;

            _spillingToRangeRows.SetupGet(x => x.Count).Returns(rowsCount);
            _spillingToRangeColumns.SetupGet(x => x.Count).Returns(columnsCount);

            var value2 = (object[,])Array.CreateInstance(typeof(object), new[] { rowsCount, columnsCount }, new[] { 1, 1 });
            for (int i = 1; i <= rowsCount; i++)
            {
                for (int j = 1; j <= columnsCount; j++)
                {
                    value2[i, j] = "1";
                }
            }
            _spillingToRange.SetupGet(x => x.Value2).Returns(value2);

            CopySpillingRangeService
                .DetectFormulaRemoveStrategy(_spillingToRange.Object).removeFormulaStrategy
                .Should().Be(RemoveDynamicArrayFormulaStrategy.InlineMatrixValue);
        }
    }
}
