/*
 * Checks that each text from the throttled progress stream is written once to the Excel status
 * bar, with the macro-context switch, the stream factory and the Excel application all replaced by
 * mocks.
 */
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Reactive.Testing;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    [TestClass]
    public class GentleProgressStatusBarRendererTests : AutoMockingReactiveTestsBase
    {
        private readonly Mock<IThrottledGentleProgressObservableFactory> _throttledGentleProgressObservableFactoryMock;
        private readonly Mock<Application> _excelApplicationMock;

        public GentleProgressStatusBarRendererTests()
            : base(null)
        {
            // YieldAsync returns an ImmediateAwaiter for the behavior the renderer passes, so the
            // handler goes on to set StatusBar without a real macro context.
            Mocker.Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync(SwitchToMacroContextVbaBehavior.WaitUntilVbaFinishes))
                .Returns(new ImmediateAwaiter());
            _throttledGentleProgressObservableFactoryMock = Mocker.Mock<IThrottledGentleProgressObservableFactory>();
            _excelApplicationMock = Mocker.Mock<IGetExcelApplication>().GetterReturnsMock(x => x.Application);
        }

        private GentleProgressStatusBarRenderer CreateService() => Mocker.Create<GentleProgressStatusBarRenderer>();

        [TestMethod]
        public void Updates_Status_Bar()
        {
            // arrange
            var updateFrequency = Constants.StatusBarUpdateFrequency;
            // The factory mock returns a cold observable that applies no throttling of its own, so
            // both texts, at ticks 1 and 2 after subscription, reach the renderer.
            _throttledGentleProgressObservableFactoryMock.Setup(x => x.Create(updateFrequency))
                .Returns(TestScheduler.CreateColdObservable(
                    OnNext(1, "1"),
                    OnNext(2, "2")));

            // act
            using (CreateService())
            {
                // The renderer subscribes in its constructor; advancing by ten update periods
                // covers ticks 1 and 2 whenever the period is at least one tick.
                TestScheduler.AdvanceBy(updateFrequency.Ticks*10);

                // assert
                _excelApplicationMock.VerifySet(x => x.StatusBar = "1", Times.Once());
                _excelApplicationMock.VerifySet(x => x.StatusBar = "2", Times.Once());
            }
        }
    }
}
