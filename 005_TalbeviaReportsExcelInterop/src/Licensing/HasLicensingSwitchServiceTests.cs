/*
 * Unit tests for HasLicensingSwitchService, run against a mocked license status provider and a
 * connection whose Url is fixed to a constant. Each test sets what status the provider returns and
 * checks the boolean. One test uses a status that lists "GW", the other a default status, whose
 * LicensedModules is an empty array.
 */
using System.Threading;
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    [TestClass]
    public class HasLicensingSwitchServiceTests : AutoMockingTestsBase
    {
        private const string _connectionUri = "connection-uri";

        private readonly Mock<ILicenseStatusProvider> _licenseStatusProvider;
        private readonly HasLicensingSwitchService _service;

        public HasLicensingSwitchServiceTests()
        {
            // The service reads Url from this mock, and the provider setups below match only this
            // exact string.
            Mocker.Mock<IAcumaticaConnection>().Setup(x => x.Url).Returns(_connectionUri);
            _licenseStatusProvider = Mocker.Mock<ILicenseStatusProvider>();

            _service = Mocker.Create<HasLicensingSwitchService>();
        }

        [TestMethod]
        public async Task HasSwitchAsync_When_License_Status_Includes_Specified_Module_Returns_True()
        {
            // The setup matches only AllowCached, so it also checks that the service never asks
            // for a forced reload.
            _licenseStatusProvider.Setup(x => x.GetLicenseStatusAsync(_connectionUri, LicenseStatusCachingBehavior.AllowCached, CancellationToken.None))
                .ReturnsAsync(new LicenseStatus { LicensedModules = new[] { "GW" } });

            var result = await _service.HasSwitchAsync("GW", CancellationToken.None);

            result.Should().BeTrue();
        }

        [TestMethod]
        public async Task HasSwitchAsync_When_License_Status_Does_Not_Include_Specified_Module_Returns_False()
        {
            _licenseStatusProvider.Setup(x => x.GetLicenseStatusAsync(_connectionUri, LicenseStatusCachingBehavior.AllowCached, CancellationToken.None))
                .ReturnsAsync(new LicenseStatus());

            var result = await _service.HasSwitchAsync("GW", CancellationToken.None);

            result.Should().BeFalse();
        }
    }
}
