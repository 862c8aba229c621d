/*
 * Tests RestoreExcelSelectionScope with auto-mocked dependencies. These are an Application mock
 * whose Selection is a Range mock, a macro-context mock returning ImmediateAwaiter, and a
 * main-thread assert mock whose calls are verified.
 */
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class RestoreExcelSelectionScopeTests : AutoMockingTestsBase
    {
        private readonly Mock<Talbevia.Reports.ExcelInterop.Concurrency.IMainThreadAssert> _mainThreadAssertMock;

        public RestoreExcelSelectionScopeTests()
        {
            Mocker.Mock<Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext>().Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            // Mocker returns the same mock it injects into the scope, so verifications on this
            // field see the scope's calls.
            _mainThreadAssertMock = Mocker.Mock<Talbevia.Reports.ExcelInterop.Concurrency.IMainThreadAssert>();
        }

        [TestMethod]
        public async Task Remembers_Current_Selection_On_Construction_And_Restores_It_On_Dispose()
        {
            var expectedSelection = new Mock<Range>();

            Mocker.Mock<Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext>().Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            Mocker.Mock<IGetExcelApplication>().SetupGet(x => x.Application).ReturnsMock<Application, IGetExcelApplication>()
                .SetupGet(x => x.Selection).Returns(expectedSelection.Object);

            // The scope is created and disposed in one step. Exactly one Select shows that the
            // range read at construction is selected on dispose.
            await Mocker.Create<RestoreExcelSelectionScope>().DisposeAsync();

            expectedSelection.VerifyOnce(x => x.Select());
        }

        [TestMethod]
        public async Task Asserts_Main_Thread_Upon_Creation()
        {
            Mocker.Mock<IGetExcelApplication>().SetupGet(x => x.Application).ReturnsMock<Application, IGetExcelApplication>()
                .SetupGet(x => x.Selection).Returns(new Mock<Range>().Object);

            // await using disposes the scope only when the method ends, after the verification
            // below, so this test checks construction alone.
            await using var _ = Mocker.Create<RestoreExcelSelectionScope>();

            _mainThreadAssertMock.VerifyOnce(x => x.EnsureThreadIsMain());
        }
    }
}
