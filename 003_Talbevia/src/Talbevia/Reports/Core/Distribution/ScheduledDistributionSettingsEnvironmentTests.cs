using System;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core.EnvironmentVariables;

namespace Talbevia.Reports.Core.Distribution
{
    [TestClass]
    public class ScheduledDistributionSettingsEnvironmentTests
    {
        [TestCleanup]
        public void Cleanup()
        {
            Environment.SetEnvironmentVariable("TALBEVIA_DISTRIBUTION_LIST", null);
            Environment.SetEnvironmentVariable("TALBEVIA_SILENT", null);
        }

        [TestMethod]
        public void Settings__Read_The_Process_Environment_When_Asked()
        {
            var settings = new ScheduledDistributionSettings(new TalbeviaEnvironmentVariableManager(new GetEnvironmentVariables()));
            settings.IsDistributionScheduledForRun.Should().BeFalse();

            Environment.SetEnvironmentVariable("TALBEVIA_DISTRIBUTION_LIST", "Monthly");
            Environment.SetEnvironmentVariable("TALBEVIA_SILENT", "yes");

            settings.IsDistributionScheduledForRun.Should().BeTrue();
            settings.DistributionListName.Should().Be("Monthly");
            settings.ShouldDisplayAlerts.Should().BeFalse();
        }
    }
}
