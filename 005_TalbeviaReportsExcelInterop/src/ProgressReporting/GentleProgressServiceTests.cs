/*
 * Checks on a virtual-time scheduler that texts reported to GentleProgressService reach a
 * subscriber in order, each at the tick it was reported.
 */
using System;
using System.Reactive.Concurrency;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FluentAssertions;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    [TestClass]
    public class GentleProgressServiceTests : AutoMockingReactiveTestsBase
    {
        private readonly GentleProgressService _service;

        public GentleProgressServiceTests()
            : base(null)
        {
            _service = Mocker.Create<GentleProgressService>();
        }

        [TestMethod]
        public void Emits_Next_Progress_Item_Upon_Calling_Report_Progress()
        {
            // arrange
            TestScheduler.Schedule(TimeSpan.FromTicks(100), () => _service.ReportProgress("one"));
            // Both reports fall after the subscription at tick 1 and before disposal at tick 300,
            // as set by Start below; because the subject keeps no history, a report made before
            // tick 1 would be missing from the recording.
            TestScheduler.Schedule(TimeSpan.FromTicks(200), () => _service.ReportProgress("two"));

            // act
            var actual = TestScheduler.Start(() => _service.GentleProgress, 1, 1, 300);

            // assert
            ReactiveAssert.AreElementsEqual(
                new[]
                {
                    OnNext(100, "one"),
                    OnNext(200, "two")
                },
                actual.Messages
            );
        }
    }
}
