/*
 * Unit tests for GetActiveWorkbookService with auto-mocked dependencies. The mocked
 * IGetExcelApplication hands out a mock Application that each test configures. The tests cover
 * three cases: the null result and the exception when no workbook is active, the plain
 * active-workbook case, and the fallback to the protected view window's workbook.
 */
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Assert = Microsoft.VisualStudio.TestTools.UnitTesting.Assert;
using static Talbevia.Reports.Core.Tests.MockExtensionsForTests;

namespace Talbevia.Reports.ExcelInterop.Tests
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class GetActiveWorkbookServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<Application> _applicationMock;
        private readonly GetActiveWorkbookService _service;

        public GetActiveWorkbookServiceTests()
        {
            // The Application mock is kept so that each test can set up its properties before
            // calling the service.
            _applicationMock = Mocker.Mock<IGetExcelApplication>().GetterReturnsMock(x => x.Application);
            _service = Mocker.Create<GetActiveWorkbookService>();
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void FindActiveWorkbook_Returns_Null_When_No_Active_Workbook()
        {
            _applicationMock.SetupGet(x => x.ActiveWorkbook).Returns(value: null);

            _service.FindActiveWorkbook().Should().BeNull();
        }
        
        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void GetActiveWorkbook_Throws_When_No_Active_Workbook()
        {
            _applicationMock.SetupGet(x => x.ActiveWorkbook).Returns(value: null);

            // The test expects the specific NoActiveWorkbookException type, not a general
            // exception.
            Assert.ThrowsException<NoActiveWorkbookException>(() => _service.GetActiveWorkbook());
        }
        
        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void FindActiveWorkbook_Returns_Active_Workbook_Of_Application()
        {
            // The workbook is compared by reference, which shows the service returns the instance
            // exposed by the application itself.
            var activeWorkbook = _applicationMock.GetterReturnsMock(x => x.ActiveWorkbook).Object;

            _service.FindActiveWorkbook().Should().BeSameAs(activeWorkbook);
        }
        
        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void FindActiveWorkbook_Returns_Active_Protected_View_Window_Workbook_When_Active_Workbook_Is_Null()
        {
            _applicationMock.SetupGet(x => x.ActiveWorkbook).Returns(value: null);
            // This chains two mocked getters so the protected view window exposes its own
            // workbook. Because ActiveWorkbook is null, that workbook must be the one returned.
            var workbook = _applicationMock.GetterReturnsMock(x => x.ActiveProtectedViewWindow).GetterReturnsMock(x => x.Workbook).Object;

            _service.FindActiveWorkbook().Should().BeSameAs(workbook);
        }
    }
}
