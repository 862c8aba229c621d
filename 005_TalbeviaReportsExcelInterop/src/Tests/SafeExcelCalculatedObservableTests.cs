/*
 * Runs SafeExcelCalculatedObservable in virtual time with cold mocked flag and calculated
 * sequences. It checks that each qualifying false flag yields one emission after the throttle
 * interval.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System.Reactive;
using static Microsoft.Reactive.Testing.ReactiveTest;

namespace Talbevia.Reports.ExcelInterop.Tests
{
	[TestClass]
	public class SafeExcelCalculatedObservableTests : AutoMockingReactiveTestsBase
	{
		private readonly Mock<IIsCalculationInProgressObservable> _isCalculationInProgressObservable;
		private readonly Mock<IExcelCalculatedObservable> _excelCalculatedObservable;
		private readonly Mock<IRtdThrottleInterval> _rtdThrottleInterval;


		public SafeExcelCalculatedObservableTests()
		{
			_isCalculationInProgressObservable = Mocker.Mock<IIsCalculationInProgressObservable>();
			_excelCalculatedObservable = Mocker.Mock<IExcelCalculatedObservable>();
			_rtdThrottleInterval = Mocker.Mock<IRtdThrottleInterval>();
		}

		SafeExcelCalculatedObservable CreateService() =>
			Mocker.Create<SafeExcelCalculatedObservable>();

		[TestMethod]
		public void Emits__When_Calculation_In_Progress_Emitted_False__And_New_Calculated_Event_Appeared_Since_Last_Emission__And__Rtd_Throttle_Interval_Has_Passed()
		{
			var workbookTimeout = Constants.StatusBarUpdateFrequency;
			// TimeSpan.FromTicks makes the throttle interval 10 ticks.
			var rtdThrottleInterval = 10;

			var numberOfTicksInMessageQueue = 1;

			_rtdThrottleInterval
				.Setup(x => x.ThrottleInterval)
				.Returns(TimeSpan.FromTicks(rtdThrottleInterval));

			// The true flag at 100 is filtered out. The false flags at 200, 300 and 400 pair with
			// the calculated events at 102, 250 and 350; each has a new timestamp, so Distinct
			// drops none of them.
			_isCalculationInProgressObservable
				.SetupGet(x => x.IsCalculationInProgress)
				.Returns(TestScheduler.CreateColdObservable(
					OnNext(10, false),
					
					// Emit calculation in progress
					OnNext(100, true),
					// Emit calculation finished several times
					OnNext(200, false),
					OnNext(300, false),
					OnNext(400, false)
				));

			// The events at 101 and 102 only replace the latest value held for pairing, because no
			// flag arrives between them.
			_excelCalculatedObservable
				.SetupGet(x => x.Calculated)
				.Returns(TestScheduler.CreateColdObservable(
					OnNext(10, Unit.Default),

					OnNext(100, Unit.Default),

					// Multiple calculated events should be ignored - debouncing
					OnNext(101, Unit.Default),
					OnNext(102, Unit.Default),

					OnNext(250, Unit.Default),
					OnNext(350, Unit.Default)
				));

			var sut = CreateService();

			// Cold sequences start at subscription time 1, so each listed time lands one tick
			// later. Disposal at 500 comes after the last expected emission at 411.
			var calculatedObserver = TestScheduler.Start(
				() => sut.Calculated, 
				created: 1,
				subscribed: 1,
				disposed: 500);

			// Emissions are 100 ticks apart, far more than the 10-tick throttle, so throttling
			// delays each one without dropping any.
			calculatedObserver.Messages.AssertEqual(
				/*
					Expect new calculated events after:
						=> Message pump wakeup (+1)
						=> Throttle interval on Calculated
				 */
				// Initial calculated event (10 + 1 + 10)
				OnNext(10 + rtdThrottleInterval + numberOfTicksInMessageQueue, Unit.Default),
				// First event after calculation finishes (200 + 1 + 10)
				OnNext(200 + rtdThrottleInterval + numberOfTicksInMessageQueue, Unit.Default),
				OnNext(300 + rtdThrottleInterval + numberOfTicksInMessageQueue, Unit.Default),
				OnNext(400 + rtdThrottleInterval + numberOfTicksInMessageQueue, Unit.Default)
			);
		}
	}
}
