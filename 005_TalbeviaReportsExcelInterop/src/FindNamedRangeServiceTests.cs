/*
 * Unit tests for FindNamedRangeService, built by the auto-mocker with a real
 * SpecializeComException and an IFindName mock. For each scope they check three things: Find
 * returns the very Range the matched Name refers to; Find returns null when reading RefersToRange
 * throws the chosen COMException; and Get throws the scope's not-found exception when IFindName
 * returns null.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class FindNamedRangeServiceTests : AutoMockingTestsBase
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _worksheet;
        private readonly Mock<IFindName> _findNameMock;
        private readonly FindNamedRangeService _service;

        /// <summary>
        /// Registering the real SpecializeComException instead of a mock sends the COM error in
        /// these tests through the same classification that the service's exception filter uses.
        /// </summary>
        public FindNamedRangeServiceTests() : base(builder => builder.RegisterSingleton<SpecializeComException, ISpecializeComException>())
        {
            // Plain Moq objects passed as the arguments that the IFindName setups match on.
            _workbook = Mock.Of<Workbook>();
            _worksheet = Mock.Of<Worksheet>();
            _findNameMock = Mocker.Mock<IFindName>();
            _service = Mocker.Create<FindNamedRangeService>();
        }

        [TestMethod]
        public void Find_Single_Workbook_Scoped_Delegates_To_Find_Name()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            _findNameMock.Setup(x => x.FindSingleWorkbookScoped(_workbook, name)).Returns(nameMock.Object);

            // The RefersToRange getter returns a mock range, and the assertion compares that
            // object by reference, showing the service returns it without wrapping.
            var range = nameMock.GetterReturnsMock(x => x.RefersToRange).Object;

            // Act / Assert
            _service.FindSingleWorkbookScoped(_workbook, name).Should().BeSameAs(range);
        }

        [TestMethod]
        public void Find_Single_Workbook_Scoped_Returns_Null_When_Name_Is_Not_Range()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            _findNameMock.Setup(x => x.FindSingleWorkbookScoped(_workbook, name)).Returns(nameMock.Object);

            // Reading RefersToRange throws a COMException with this code. The expected null holds
            // only if SpecializeComException classifies it as NameNotFoundComException; otherwise
            // the exception escapes the filter and the test fails.
            nameMock.SetupGet(x => x.RefersToRange).Throws(new COMException("", -2146827284));

            // Act / Assert
            _service.FindSingleWorkbookScoped(_workbook, name).Should().BeNull();
        }

        [TestMethod]
        public void Get_Single_Workbook_Scoped_Throws_When_Not_Found()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            // A null Name makes Find return null before RefersToRange is touched, so Get throws.
            _findNameMock.Setup(x => x.FindSingleWorkbookScoped(_workbook, name)).Returns((Name)null);

            // Act / Assert
            Assert.ThrowsException<NoWorkbookScopedRangeWithNameException>(() => _service.GetSingleWorkbookScoped(_workbook, name));
        }

        [TestMethod]
        public void Find_Single_Worksheet_Scoped_Delegates_To_Find_Name()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            _findNameMock.Setup(x => x.FindSingleWorksheetScoped(_worksheet, name)).Returns(nameMock.Object);

            var range = nameMock.GetterReturnsMock(x => x.RefersToRange).Object;

            // Act / Assert
            _service.FindSingleWorksheetScoped(_worksheet, name).Should().BeSameAs(range);
        }

        [TestMethod]
        public void Find_Single_Worksheet_Scoped_Returns_Null_When_Name_Is_Not_Range()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            _findNameMock.Setup(x => x.FindSingleWorksheetScoped(_worksheet, name)).Returns(nameMock.Object);

            // Mirrors the workbook case for the worksheet-scoped path, using the same COM error
            // code.
            nameMock.SetupGet(x => x.RefersToRange).Throws(new COMException("", -2146827284));

            // Act / Assert
            _service.FindSingleWorksheetScoped(_worksheet, name).Should().BeNull();
        }

        [TestMethod]
        public void Get_Single_Worksheet_Scoped_Throws_When_Not_Found()
        {
            // Arrange
            var name = "name";

            var nameMock = new Mock<Name>();
            // Here the thrown exception is built from worksheet.Name, which is read from the plain
            // Moq worksheet.
            _findNameMock.Setup(x => x.FindSingleWorksheetScoped(_worksheet, name)).Returns((Name)null);

            // Act / Assert
            Assert.ThrowsException<NoWorksheetScopedRangeWithNameException>(() => _service.GetSingleWorksheetScoped(_worksheet, name));
        }
    }
}
