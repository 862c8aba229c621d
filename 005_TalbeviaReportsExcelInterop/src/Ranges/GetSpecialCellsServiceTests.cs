/*
 * Tests GetSpecialCellsService against a mocked Excel range: a successful SpecialCells call must
 * be passed through as the same instance, and a COMException must become null rather than escape.
 */
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core.Tests;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    [TestClass]
    public class GetSpecialCellsServiceTests : AutoMockingTestsBase
    {
        private readonly GetSpecialCellsService _service;
        private readonly Mock<Excel.Range> _rangeMock = new Mock<Excel.Range>();
        public GetSpecialCellsServiceTests()
        {
            _service = Mocker.Create<GetSpecialCellsService>();
        }

        [TestMethod]
        public void Returns_Special_Cells_When_Range_Special_Cells_Operation_Succeeds()
        {
            // C# fills the omitted optional second argument of a COM method with Type.Missing, so
            // the setup has to match it explicitly.
            var formulas = _rangeMock
                .Setup(x => x.SpecialCells(Excel.XlCellType.xlCellTypeFormulas, Type.Missing))
                .ReturnsMock().Object;

            _service.Find(_rangeMock.Object, Excel.XlCellType.xlCellTypeFormulas).Should().BeSameAs(formulas);
        }

        [TestMethod]
        public void Returns_Null_When_Range_Special_Cells_Operation_Throws() { 
            // Only COMException is thrown here, as that is the type the service catches.
            _rangeMock
                .Setup(x => x.SpecialCells(Excel.XlCellType.xlCellTypeFormulas, Type.Missing))
                .Throws<COMException>();

            _service.Find(_rangeMock.Object, Excel.XlCellType.xlCellTypeFormulas).Should().BeNull();
        }
    }
}
