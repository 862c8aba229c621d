/*
 * Checks that IsCalculationInProgressObservable reports calculation as finished only after five
 * consecutive Excel calculation-state samples are xlDone while the active functions count is zero.
 * A mocked IExcelCalculationStateObservable emits twenty states on a cold test-scheduler
 * observable. A mocked IActiveFunctionsCountObservable hands out twenty counts in the same
 * grouping. The test then reads the time of the first false value emitted.
 */
using System.Linq;
using System.Reactive.Subjects;
using Autofac;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Moq.Language;
using Moq.Language.Flow;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class IsCalculationInProgressObservableTests : AutoMockingReactiveTestsBase
    {
        [TestMethod]
        public void Is_Calculation_In_Progress_Depends_On_Combined_Active_Functions_Count_And_Excel_Calculation_State_Aggregated_In_Sliding_Window_With_Five_Elements()
        {
            // Cold observable times are relative to subscription. With the subscription at tick
            // 100, these states arrive at ticks 101–105, 111–115, 121–125 and 131–135.
            Mocker.Mock<IExcelCalculationStateObservable>()
                .SetupGet(x => x.CalculationState)
                .Returns(TestScheduler
                    .CreateColdObservable(OnNext(1, XlCalculationState.xlCalculating),
                            OnNext(2, XlCalculationState.xlDone),
                            OnNext(3, XlCalculationState.xlDone),
                            OnNext(4, XlCalculationState.xlDone),
                            OnNext(5, XlCalculationState.xlCalculating),

                            OnNext(11, XlCalculationState.xlPending),
                            OnNext(12, XlCalculationState.xlPending),
                            OnNext(13, XlCalculationState.xlPending),
                            OnNext(14, XlCalculationState.xlPending),
                            OnNext(15, XlCalculationState.xlPending),

                            OnNext(21, XlCalculationState.xlCalculating),
                            OnNext(22, XlCalculationState.xlPending),
                            OnNext(23, XlCalculationState.xlPending),
                            OnNext(24, XlCalculationState.xlPending),
                            OnNext(25, XlCalculationState.xlCalculating),

                            OnNext(31, XlCalculationState.xlDone),
                            OnNext(32, XlCalculationState.xlDone),
                            OnNext(33, XlCalculationState.xlDone),
                            OnNext(34, XlCalculationState.xlDone),
                            OnNext(35, XlCalculationState.xlDone)
                        )
                );

            // SetupSequence returns the next value on each read of CurrentActiveFunctionsCount.
            // The four groups of five line up with the four state groups, so only the pending
            // group at 111–115 sees one active function.
            Mocker.Mock<IActiveFunctionsCountObservable>()
                .SetupSequence(x => x.CurrentActiveFunctionsCount)
                .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0)
                .Returns(1)
                    .Returns(1)
                    .Returns(1)
                    .Returns(1)
                    .Returns(1)
                .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0)
                .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0)
                    .Returns(0);

            // Created and subscribed at tick 100, disposed at 1000. Every five-sample window
            // ending before 135 still holds a non-done state; for example, the window ending at
            // 134 contains the xlCalculating from 125. So the first false is expected when 131–135
            // are all xlDone with a count of zero.
            TestScheduler
                .Start(() => Mocker.Create<IsCalculationInProgressObservable>().IsCalculationInProgress, 100, 100, 1000)
                .Messages
                .Where(isInProgress => !isInProgress.Value.Value)
                .First()
                .Time
                .Should()
                .Be(135);
        }
    }
}
