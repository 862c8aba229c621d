/*
 * Checks, on a virtual-time scheduler with a ten-tick update frequency, that non-empty progress
 * texts are thinned while an empty string is emitted at once.
 */
using System;
using System.Reactive.Concurrency;
using Autofac;
using FluentAssertions;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    [TestClass]
    public class ThrottledGentleProgressObservableFactoryTests : AutoMockingReactiveTestsBase
    {
        private TimeSpan _updateFrequency = TimeSpan.FromTicks(10);
        private readonly Mock<IGentleProgressObservable> _gentleProgressObservableMock;

        public ThrottledGentleProgressObservableFactoryTests() : base(null)
        {
            _gentleProgressObservableMock = Mocker.Mock<IGentleProgressObservable>();
        }

        /// <summary>
        /// The cold offsets use integer division, giving 2, 5, 7, 12, 15 and 16 ticks, which become
        /// ticks 3, 6, 8, 13, 16 and 17 after subscription at tick 1. Only "1" at 3 and "5" at 16
        /// survive sampling. The empty string at 17 comes out one tick after "5", which shows that
        /// resets bypass the frequency.
        /// </summary>
        [TestMethod]
        public void Updates_Status_Bar_Not_Oftener_Than_Update_Frequency_But_Updates_Immediately_Upon_Empty_String()
        {
            // arrange
            _gentleProgressObservableMock.SetupGet(x => x.GentleProgress).Returns(
                TestScheduler.CreateColdObservable(
                    OnNext(_updateFrequency.Ticks / 4, "1"),
                    OnNext(_updateFrequency.Ticks * 2 / 4, "2"),
                    OnNext(_updateFrequency.Ticks * 3 / 4, "3"),
                    OnNext(_updateFrequency.Ticks * 5 / 4, "4"),
                    OnNext(_updateFrequency.Ticks * 6 / 4, "5"),
                    OnNext(_updateFrequency.Ticks * 6 / 4 + 1, string.Empty) // 1 is the minimum unit for frequency
                )
            );

            // act
            var actual = TestScheduler.Start(CreateObservable, 1, 1, _updateFrequency.Ticks * 10);

            // assert
            ReactiveAssert.AreElementsEqual(
                new[]
                {
                    OnNext(3, "1"),
                    OnNext(16, "5"),
                    OnNext(17, string.Empty)
                },
                actual.Messages);
        }

        /// <summary>
        /// TestScheduler.Start calls this at creation tick 1, so the factory and its stream are
        /// made after the test's GentleProgress setup.
        /// </summary>
        private IObservable<string> CreateObservable()
        {
            var factory = Mocker.Create<ThrottledGentleProgressObservableFactory>();
            return factory.Create(_updateFrequency);
        }
    }
}
