/*
 * Unit tests checking that the custom event tracking core, given one event name and several data
 * dictionaries, forwards each dictionary to the track-event wrapper as a separate call. The
 * service is built through the auto-mocking base, so its wrapper dependency is the mock that the
 * test verifies.
 */
using System.Collections.Generic;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    [TestClass]
    public class AnalyticsCustomEventTrackingServiceCoreTests : AutoMockingTestsBase
    {
        private readonly Mock<IAnalyticsTrackEventWrapper> _trackWrapper;
        private readonly AnalyticsCustomEventTrackingServiceCore _service;

        public AnalyticsCustomEventTrackingServiceCoreTests() : base(builder => {
            // A real PreventProductionExceptionService is registered in place of a mock, and loose
            // behaviour lets any other unconfigured mock return defaults instead of throwing.
            builder.RegisterSingleton<PreventProductionExceptionService, IPreventProductionException>();
        }, MockBehavior.Loose) {
            _trackWrapper = Mocker.Mock<IAnalyticsTrackEventWrapper>();
            _service = Mocker.Create<AnalyticsCustomEventTrackingServiceCore>();
        }

        [TestMethod]
        public void When_Multiple_Event_Data_Provided_Directly_Tracks_Multiple_Events_With_Same_Name_And_Respective_Data() {
            //Given
            var eventName = "function-used";
            // Moq compares these dictionaries by reference, so the checks below pass only if these
            // exact instances are forwarded.
            var firstEventData = new Dictionary<string, string>() {
                {"Name", "ACCOUNTENDINGBALANCE"},
                {"Count", "123" }
            };
            var secondEventData = new Dictionary<string, string>() {
                {"Name", "ACCOUNTNAME"},
                {"Count", "345" }
            };

            //When
            _service.Track(eventName, new[] { firstEventData, secondEventData });

            //Then
            _trackWrapper.Verify(x => x.Track(eventName, firstEventData), Times.Once);
            _trackWrapper.Verify(x => x.Track(eventName, secondEventData), Times.Once);
            // Fails if the service made any wrapper call beyond the two per-dictionary ones, such
            // as a merged or repeated call.
            _trackWrapper.VerifyNoOtherCalls();
        }

    }
}
