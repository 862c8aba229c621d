using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Tests;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// YieldAsync is stubbed to complete immediately, so DisposeAsync finishes synchronously in
    /// these tests.
    /// </summary>
    [TestClass]
    public class ManualExcelCalculationScopeTests : AutoMockingTestsBase
    {
        private readonly Mock<IMainThreadAssert> _mainThreadAssertMock;
        private readonly Mock<Application> _applicationMock;

        public ManualExcelCalculationScopeTests()
        {
            _mainThreadAssertMock = Mocker.Mock<IMainThreadAssert>();
            Mocker
                .Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            _applicationMock = Mocker
                .Mock<IGetExcelApplication>()
                .SetupGet(x => x.Application)
                .ReturnsMock();
        }

        [TestMethod]
        public async Task Asserts_Thread_Main_On_Creation()
        {
            await using (var target = Mocker.Create<ManualExcelCalculationScope>())
                _mainThreadAssertMock.VerifyOnce(x => x.EnsureThreadIsMain());
        }

        [TestMethod]
        public async Task Does_Not_Change_Calculation_If_It_Is_Already_Manual()
        {
            _applicationMock.SetupGet(x => x.Calculation).Returns(XlCalculation.xlCalculationManual);

            var target = Mocker.Create<ManualExcelCalculationScope>();
            await target.DisposeAsync();

            _applicationMock.VerifySet(x => x.Calculation = XlCalculation.xlCalculationManual, Times.Never());
        }

        [TestMethod]
        public async Task Changes_Calculation_To_Manual_Upon_Creation_And_Back_To_Old_Value_When_Disposed()
        {
            var oldCalculation = XlCalculation.xlCalculationAutomatic;
            _applicationMock.SetupGet(x => x.Calculation).Returns(oldCalculation);

            var target = Mocker.Create<ManualExcelCalculationScope>();

            _applicationMock.VerifySet(x => x.Calculation = XlCalculation.xlCalculationManual, Times.Once());
            // The reset clears the setter recorded at construction, so the next verification
            // counts only the write made by disposal.
            _applicationMock.Reset();
            await target.DisposeAsync();

            _applicationMock.VerifySet(x => x.Calculation = oldCalculation, Times.Once());
        }
    }
}
