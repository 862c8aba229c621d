/*
 * Unit tests for OpenWorkbookService covering its three outcomes: the workbook Excel returns is
 * passed through, a null result becomes a wrapped WorkbookWithSameNameAlreadyOpenException, and an
 * exception from Workbooks.Open is wrapped with the original as its inner exception. The
 * constructor builds the mock chain from IGetExcelApplication down to Workbooks, and each test
 * sets up Open for the fixed path before calling the service.
 */
using Autofac;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelApplication = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class OpenWorkbookServiceTests : AutoMockingTestsBase
    {
        /// <summary>
        /// Any string works here; the Open setups match only this exact file name, so they answer
        /// only when the service forwards the path unchanged.
        /// </summary>
        private const string _path = "path";

        private readonly Mock<Excel.Workbooks> _applicationWorkbooksMock;
        private readonly OpenWorkbookService _service;

        public OpenWorkbookServiceTests()
        {
            // Chained getter mocks: the Application getter yields a mock whose Workbooks getter
            // yields the mock kept here, which is the object every test sets Open on.
            _applicationWorkbooksMock = Mocker
                .Mock<IGetExcelApplication>()
                .GetterReturnsMock(x => x.Application)
                .GetterReturnsMock(x => x.Workbooks);

            // MSTest builds a new class instance for each test method, so each test gets a fresh
            // service and fresh mocks.
            _service = Mocker.Create<OpenWorkbookService>();
        }

        [TestMethod]
        public void Returns_Result_Of_Opening_Workbook()
        {
            // Open takes fifteen parameters; after the exact path, fourteen It.IsAny<object>()
            // matchers accept whatever the service passes, with the inline comments marking where
            // UpdateLinks, WriteResPassword, Editable and Local start each group.
            var workbookMock = _applicationWorkbooksMock
                .Setup(x => x.Open(
                    _path, // FileName
                    // UpdateLinks
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // WriteResPassword
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Editable
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Local
                    It.IsAny<object>(), It.IsAny<object>()
                ))
                .ReturnsMock();

            // BeSameAs checks reference identity, so the service must return Excel's object itself
            // rather than a wrapper.
            _service.Open(_path).Should().BeSameAs(workbookMock.Object);
        }

        [TestMethod]
        public void When_Opening_Workbook_Returns_Null_Throws()
        {
            _applicationWorkbooksMock
                .Setup(x => x.Open(
                    _path, // FileName
                    // UpdateLinks
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // WriteResPassword
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Editable
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Local
                    It.IsAny<object>(), It.IsAny<object>()
                ))
                // Not sure if Excel can even return null.
                .Returns((Excel.Workbook)null);

            // The null result triggers the service's own throw inside its try, which is why that
            // type appears as the inner exception of the wrapper.
            Assert
                .ThrowsException<CouldNotOpenWorkbookUnderPath>(() => _service.Open(_path))
                .InnerException.Should().BeOfType<WorkbookWithSameNameAlreadyOpenException>();
        }

        [TestMethod]
        public void When_Opening_Workbook_Throws_Wraps_And_Throws()
        {
            var e = new GenericExceptionForTests("boom");
            _applicationWorkbooksMock
                .Setup(x => x.Open(
                    _path, // FileName
                    // UpdateLinks
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // WriteResPassword
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Editable
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    // Local
                    It.IsAny<object>(), It.IsAny<object>()
                ))
                .Throws(e);

            // The same instance the mock threw, proving the original exception is kept unmodified
            // as the inner one.
            Assert
                .ThrowsException<CouldNotOpenWorkbookUnderPath>(() => _service.Open(_path))
                .InnerException.Should().BeSameAs(e);
        }
    }
}
