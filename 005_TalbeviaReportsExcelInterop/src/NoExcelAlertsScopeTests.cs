/*
 * Unit tests checking that NoExcelAlertsScope turns Excel's DisplayAlerts off while it lives and
 * restores it on DisposeAsync, but only when alerts were on to begin with. Each test stubs the
 * alert getter, creates the scope through the auto-mocker, and then verifies which setter calls
 * happened.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.Tests;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Autofac;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class NoExcelAlertsScopeTests : AutoMockingTestsBase
    {
        private readonly Mock<Excel.Application> _applicationMock;

        public NoExcelAlertsScopeTests()
        {
            // YieldAsync is stubbed with an ImmediateAwaiter, so any yield the scope performs
            // needs no real macro context.
            Mocker.Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            // Keeps the Application mock that the IGetExcelApplication getter hands out, so tests
            // can stub and verify DisplayAlerts on it.
            _applicationMock = Mocker
                .Mock<IGetExcelApplication>()
                .GetterReturnsMock(x => x.Application);
        }

        private NoExcelAlertsScope CreateService() => Mocker.Create<NoExcelAlertsScope>();

        [TestMethod]
        public async Task When_Display_Alerts_Is_True_Sets_It_To_False_Upon_Creation_And_Resets_To_True_Upon_Dispose()
        {
            _applicationMock.SetupGet(x => x.DisplayAlerts).Returns(true);

            var service = CreateService();
            _applicationMock.VerifySet(x => x.DisplayAlerts = false, Times.Once);

            await service.DisposeAsync();
            _applicationMock.VerifySet(x => x.DisplayAlerts = true, Times.Once);
        }

        [TestMethod]
        public async Task When_Display_Alerts_Is_False_Is_No_Op()
        {
            _applicationMock.SetupGet(x => x.DisplayAlerts).Returns(false);

            var service = CreateService();
            await service.DisposeAsync();
            // It.IsAny covers both values, so any write at creation or at disposal fails the test.
            _applicationMock.VerifySet(x => x.DisplayAlerts = It.IsAny<bool>(), Times.Never);
        }
    }
}
