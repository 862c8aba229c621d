/*
 * Unit tests for ExcelRecalculateAllService built from auto-created mocks. In separate tests they
 * check that one call to BeginRecalculationAsync calls CalculateFull on the application and awaits
 * YieldAsync on the macro context switch.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class ExcelRecalculateAllServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<ISwitchToMacroContext> _switchToMacroContext;
        private readonly Mock<Microsoft.Office.Interop.Excel.Application> _application;
        private readonly ExcelRecalculateAllService _service;

        public ExcelRecalculateAllServiceTests()
        {
            _switchToMacroContext = Mocker.Mock<ISwitchToMacroContext>();
            // YieldAsync is stubbed to return an ImmediateAwaiter, so the service's await gets a
            // configured result rather than a default mock value.
            _switchToMacroContext.Setup(x => x.YieldAsync()).Returns(new ImmediateAwaiter());

            // The application mock is kept so the CalculateFull call can be verified.
            _application = Mocker.Mock<IGetExcelApplication>().GetterReturnsMock(x => x.Application);

            _service = Mocker.Create<ExcelRecalculateAllService>();
        }

        [TestMethod]
        public async Task Invokes_Full_Calculation_On_Application()
        {
            await _service.BeginRecalculationAsync(CancellationToken.None);

            _application.VerifyOnce(x => x.CalculateFull());
        }

        [TestMethod]
        public async Task Switches_Main_Thread()
        {
            await _service.BeginRecalculationAsync(CancellationToken.None);

            _switchToMacroContext.VerifyOnce(x => x.YieldAsync());
        }
    }
}
