/*
 * Unit tests that tie GetAdvancedFeaturesAvailableService's answer to one licensing-switch lookup
 * for module code "XX". The constructor registers a connection mock and an IHasLicensingSwitch
 * mock with the auto-mocker before creating the service, so each test only decides whether the
 * switch exists. For GetAsync, a present switch must give NotAvailable and a missing one
 * Available. For EnsureAsync, a present switch must throw ModuleNotLicensedException and a missing
 * one must not throw.
 */
using System.Threading;
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    [TestClass]
    public class GetAdvancedFeaturesAvailableServiceTests : AutoMockingTestsBase
    {
        /// <summary>
        /// Any URL works here; it only has to be non-null so the service can ask about a
        /// connection.
        /// </summary>
        private const string _connectionUri = "connection-uri";

        private readonly Mock<IHasLicensingSwitch> _hasLicensingSwitchMock;
        private readonly GetAdvancedFeaturesAvailableService _service;

        public GetAdvancedFeaturesAvailableServiceTests()
        {
            // Mocks must be configured before Mocker.Create, because Create injects exactly these
            // mock instances into the service.
            Mocker.Mock<IAcumaticaConnection>().Setup(x => x.Url).Returns(_connectionUri);
            _hasLicensingSwitchMock = Mocker.Mock<IHasLicensingSwitch>();

            _service = Mocker.Create<GetAdvancedFeaturesAvailableService>();
        }

        [TestMethod]
        public async Task GetAsync_When_Licensing_Switch_For_Advanced_Features_Restriction_Module_Exists_Returns_Not_Available()
        {
            // The setup matches only the literal "XX" and CancellationToken.None, so a service
            // asking with another code or token would not get true from it.
            _hasLicensingSwitchMock.Setup(x => x.HasSwitchAsync("XX", CancellationToken.None)).ReturnsAsync(true);

            var result = await _service.GetAsync(CancellationToken.None);

            result.Should().Be(AdvancedFeaturesAvailability.NotAvailable);
        }

        [TestMethod]
        public async Task GetAsync_When_Licensing_Switch_For_Advanced_Features_Restriction_Module_Does_Not_Exist_Returns_Available()
        {
            _hasLicensingSwitchMock.Setup(x => x.HasSwitchAsync("XX", CancellationToken.None)).ReturnsAsync(false);

            var result = await _service.GetAsync(CancellationToken.None);

            result.Should().Be(AdvancedFeaturesAvailability.Available);
        }

        [TestMethod]
        public async Task EnsureAsync_When_Licensing_Switch_For_Advanced_Features_Restriction_Module_Exists_Throws()
        {
            _hasLicensingSwitchMock.Setup(x => x.HasSwitchAsync("XX", CancellationToken.None)).ReturnsAsync(true);

            // Awaiting defers the call, so FluentAssertions can await it and catch the exception
            // from the asynchronous path.
            await _service.Awaiting(x => x.EnsureAsync(CancellationToken.None)).Should().ThrowAsync<ModuleNotLicensedException>();
        }

        [TestMethod]
        public async Task EnsureAsync_When_Licensing_Switch_For_Advanced_Features_Restriction_Module_Does_Not_Exist_Does_Not_Throw()
        {
            _hasLicensingSwitchMock.Setup(x => x.HasSwitchAsync("XX", CancellationToken.None)).ReturnsAsync(false);

            await _service.Awaiting(x => x.EnsureAsync(CancellationToken.None)).Should().NotThrowAsync();
        }
    }
}
