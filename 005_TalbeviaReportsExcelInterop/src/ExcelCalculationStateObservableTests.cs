/*
 * Checks that ExcelCalculationStateObservable polls the calculation state on virtual time and
 * passes on each value read, dropping any poll that throws. The main-thread check is stubbed to
 * true, so every tick reaches the state getter.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop;

[TestClass]
public class ExcelCalculationStateObservableTests : AutoMockingReactiveTestsBase
{
    private readonly Mock<IGetExcelCalculationState> _getExcelCalculationStateMock;

    public ExcelCalculationStateObservableTests()
    {
        _getExcelCalculationStateMock = Mocker.Mock<IGetExcelCalculationState>();
        Mocker.Mock<IGetIsCurrentThreadMain>().SetupGet(x => x.IsCurrentThreadMain).Returns(true);
    }

    [TestMethod]
    public void Heartbeats_Excel_Calculation_State_Every_500_Milliseconds_Ignoring_Exception()
    {
        _getExcelCalculationStateMock.SetupSequence(x => x.CalculationState)
            .Returns(XlCalculationState.xlCalculating)
            .Returns(XlCalculationState.xlDone)
            .Throws<COMException>()
            .Returns(XlCalculationState.xlPending);

        // Created and subscribed at tick 1 and disposed at 2500 ms, so polls at 500, 1000, 1500
        // and 2000 ms fall inside the window.
        var result = TestScheduler.Start(() => Mocker.Create<ExcelCalculationStateObservable>().CalculationState, 1, 1, TimeSpan.FromMilliseconds(2500).Ticks);

        // Each value is expected 2 ticks after its poll time; subscribing at tick 1 accounts for
        // one of them.
        var added = 2;

        // The 1500 ms poll throws COMException and yields nothing, so the expected values jump
        // from 1000 to 2000 ms.
        ReactiveAssert.AreElementsEqual
        (
            new[]
            {
                ReactiveTest.OnNext(TimeSpan.FromMilliseconds(500).Ticks + added, XlCalculationState.xlCalculating),
                ReactiveTest.OnNext(TimeSpan.FromMilliseconds(1000).Ticks + added, XlCalculationState.xlDone),
                ReactiveTest.OnNext(TimeSpan.FromMilliseconds(2000).Ticks + added, XlCalculationState.xlPending)
            },
            result.Messages
        );
    }
}
