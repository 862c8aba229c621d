/*
 * Unit tests checking that ErrorTelemetryService.TrackErrorIfNeeded passes an exception to both
 * the error-tracking wrapper and the upselling-opportunity tracker. The constructor requests both
 * mocks from Mocker before creating the service, so the service is built with those mock
 * instances. Each test makes one call and verifies exactly one matching call on one mock.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Analytics.Upselling;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    [TestClass]
    public class ErrorTelemetryServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<IAnalyticsTrackErrorWrapper> _trackErrorWrapper;
        private readonly Mock<ITrackUpsellingOpportunity> _trackUpsellingOpportunity;
        private readonly ErrorTelemetryService _service;
        /// <summary>
        /// One shared instance is both passed in and verified, so each verification looks for this
        /// same object.
        /// </summary>
        private readonly Exception _exception = new GenericExceptionForTests("in yo face");

        public ErrorTelemetryServiceTests()
        {
            _trackErrorWrapper = Mocker.Mock<IAnalyticsTrackErrorWrapper>();
            _trackUpsellingOpportunity = Mocker.Mock<ITrackUpsellingOpportunity>();

            _service = Mocker.Create<ErrorTelemetryService>();
        }

        [TestMethod]
        public void Tracks_Error()
        {
            _service.TrackErrorIfNeeded(_exception);
            
            _trackErrorWrapper.VerifyOnce(x => x.TrackError(_exception));
        }

        [TestMethod]
        public void Notifies_Tracking_Potential_Upselling_Opportunity()
        {
            _service.TrackErrorIfNeeded(_exception);
            
            _trackUpsellingOpportunity.VerifyOnce(x => x.TrackIfNeeded(_exception));
        }
    }
}
