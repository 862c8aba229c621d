/*
 * Tests how FindWorksheetService looks up a worksheet in an Excel workbook, by name or by index.
 * Each test builds one mocked worksheet, sets the mocked workbook's Worksheets to yield only that
 * sheet, then checks the service's result. For names, Find gives null on a miss while Get throws,
 * and both match regardless of case. For index, Get throws on a miss or returns the very same
 * sheet instance.
 */
using System.Linq;

using Autofac.Extras.Moq;

using FluentAssertions;

using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using Moq;

using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class FindWorksheetServiceTests : AutoMockingTestsBase
    {
        readonly Mock<Workbook> _workbook;
        readonly FindWorksheetService _service;

        public FindWorksheetServiceTests()
        {
            // The workbook mock is built per test instance, so setups from one test do not carry
            // over into another.
            _workbook = new Mock<Workbook>();
            // Registers the IHandleProcessCorruptedState mock before Create, so the service is
            // built with this mock as that dependency.
            Mocker.Mock<IHandleProcessCorruptedState>();
            _service = Mocker.Create<FindWorksheetService>();
        }

        [TestMethod]
        public void Find_Returns_Null_When_No_Worksheet_With_Such_Name_Exists()
        {
            var worksheet = new Mock<Worksheet>();
            worksheet.SetupGet(x => x.Name).Returns("irrelevant");
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            _service.Find(_workbook.Object, "name").Should().BeNull();
        }

        [TestMethod]
        public void Find_Returns_Worksheet_With_Same_Case_Insensitive_Name()
        {
            var worksheet = new Mock<Worksheet>();
            // "NAME" differs from the queried "name" only in case, which is what makes this a
            // case-insensitivity check.
            worksheet.SetupGet(x => x.Name).Returns("NAME");
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            _service.Find(_workbook.Object, "name").Should().BeSameAs(worksheet.Object);
        }

        [TestMethod]
        public void Get_Throws_When_No_Worksheet_With_Such_Name_Exists()
        {
            var worksheet = new Mock<Worksheet>();
            worksheet.SetupGet(x => x.Name).Returns("irrelevant");
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            Assert.ThrowsException<Talbevia.Reports.Core.ErrorHandling.NoWorksheetWithNameExistsInWorkbookException>(() =>
                _service.Get(_workbook.Object, "name"));
        }

        [TestMethod]
        public void Get_Returns_Worksheet_With_Same_Case_Insensitive_Name()
        {
            var worksheet = new Mock<Worksheet>();
            worksheet.SetupGet(x => x.Name).Returns("NAME");
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            _service.Get(_workbook.Object, "name").Should().BeSameAs(worksheet.Object);
        }

        [TestMethod]
        public void Get_By_Index_Throws_When_No_Worksheet_With_Index_Exists()
        {
            var worksheet = new Mock<Worksheet>();
            // The sheet's Index is 42, so asking for index 1 finds no match and must throw.
            worksheet.SetupGet(x => x.Index).Returns(42);
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            Assert.ThrowsException<Talbevia.Reports.Core.ErrorHandling.NoWorksheetWithIndexExistsInWorkbookException>(() =>
                _service.Get(_workbook.Object, 1));
        }

        [TestMethod]
        public void Get_By_Index_Returns_Worksheet_With_Index()
        {
            var worksheet = new Mock<Worksheet>();
            worksheet.SetupGet(x => x.Index).Returns(42);
            _workbook.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(new[] { worksheet.Object });

            // The requested 42 equals the sheet's Index, so the lookup succeeds; BeSameAs checks
            // that the same mock object comes back, not merely an equal one.
            _service.Get(_workbook.Object, 42).Should().BeSameAs(worksheet.Object);
        }
    }
}
