/*
 * Test fixture for AnalyticsTrackAcumaticaVersionService. It builds the service through the
 * auto-mocking base with no extra registrations and loose mocks, and keeps the tracking core mock
 * so that tests can verify what the service sends to it.
 */
using Autofac;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    [TestClass]
    public class AnalyticsTrackAcumaticaVersionServiceTests: AutoMockingTestsBase
    {
        private readonly Mock<IAnalyticsCustomEventTrackingServiceCore> _trackingServiceCore;
        private readonly AnalyticsTrackAcumaticaVersionService _service;

        public AnalyticsTrackAcumaticaVersionServiceTests(): base(null, MockBehavior.Loose) {
            _trackingServiceCore = Mocker.Mock<IAnalyticsCustomEventTrackingServiceCore>();
            _service = Mocker.Create<AnalyticsTrackAcumaticaVersionService>();
        }
    }
}
