/*
 * Unit tests for UnhideAllRowsOrColumnsService built with Moq. The range mock hands back separate
 * mocks for EntireRow and EntireColumn. Each test checks that the mock matching the orientation
 * had Hidden set to false exactly once.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    [TestClass]
    public class UnhideAllRowsOrColumnsServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<Range> _range;
        private readonly Mock<Range> _rangeEntireRow;
        private readonly Mock<Range> _rangeEntireColumn;
        private readonly UnhideAllRowsOrColumnsService _service;

        public UnhideAllRowsOrColumnsServiceTests()
        {
            _range = new Mock<Range>();
            _rangeEntireRow = _range.GetterReturnsMock(x => x.EntireRow);
            _rangeEntireColumn = _range.GetterReturnsMock(x => x.EntireColumn);

            _service = Mocker.Create<UnhideAllRowsOrColumnsService>();
        }

        [TestMethod]
        public void In_Rows_Orientation_Unhides_All_Rows_In_Range()
        {
            _service.Unhide(_range.Object, RowsOrColumnsOrientation.Rows);
            _rangeEntireRow.VerifySet(x => x.Hidden = false, Times.Once);
        }

        [TestMethod]
        public void In_Columns_Orientation_Unhides_All_Columns_In_Current_Range()
        {
            // Columns drives the else branch, which any value other than Rows would also reach.
            _service.Unhide(_range.Object, RowsOrColumnsOrientation.Columns);
            _rangeEntireColumn.VerifySet(x => x.Hidden = false, Times.Once);
        }
    }
}
