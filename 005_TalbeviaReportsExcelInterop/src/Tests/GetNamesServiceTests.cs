/*
 * Checks that GetAllWorkbookNamesService returns the workbook's Name objects unchanged. It uses a
 * workbook mock whose Names collection enumerates a single mocked name.
 */
using System.Linq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Tests
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class GetNamesServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<Workbook> _workbookMock;
        private readonly GetAllWorkbookNamesService _service;

        public GetNamesServiceTests()
        {
            _workbookMock = new Mock<Workbook>();
            _service = Mocker.Create<GetAllWorkbookNamesService>();
        }
        
        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void Returns_Named_Ranges_Of_Workbook()
        {
            var name = new Mock<Name>().Object;
            _workbookMock.GetterReturnsMock(x => x.Names).SetupEnumerable(new[] { name });
            // Single fails unless the enumeration yields exactly one item. BeSameAs checks that
            // the instance is passed through by reference.
            _service.Get(_workbookMock.Object).Single().Should().BeSameAs(name);
        }
    }
}
