/*
 * Tests how ScheduledDistributionSettings derives each property from a single environment variable
 * read through ITalbeviaEnvironmentVariableManager. The list name and the scheduled flag come from
 * Find("TALBEVIA_DISTRIBUTION_LIST"), and the two display flags come from FindBool. Because the
 * mocks are strict, each test arranges only the lookup the property under test should make, and
 * any other lookup throws.
 */
using Autofac.Core;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.EnvironmentVariables;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.Distribution
{
    [TestClass]
    public class ScheduledDistributionSettingsTests : AutoMockingTestsBase
    {
        private readonly Mock<ITalbeviaEnvironmentVariableManager> _talbeviaEnvironmentVariableManager;
        private readonly ScheduledDistributionSettings _settings;

        /// <summary>
        /// MSTest creates a new instance for each test method, so every test starts with a fresh
        /// strict mock and a fresh settings object.
        /// </summary>
        public ScheduledDistributionSettingsTests()
            : base(null, MockBehavior.Strict)
        {
            _talbeviaEnvironmentVariableManager = Mocker.Mock<ITalbeviaEnvironmentVariableManager>();
            // No lookups are arranged yet, so under strict mocks construction only succeeds if the
            // settings class reads no variables until a property is accessed.
            _settings = Mocker.Create<ScheduledDistributionSettings>();
        }

        [TestMethod]
        public void DistributionListName__Returns_Relevant_Setting()
        {
            var distributionListName = "distribution-list";

            // DistributionListName comes from the TALBEVIA_DISTRIBUTION_LIST variable and is
            // returned unchanged.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.Find("TALBEVIA_DISTRIBUTION_LIST"))
                .Returns(distributionListName);

            _settings.DistributionListName.Should().Be(distributionListName);
        }

        [TestMethod]
        public void IsDistributionScheduledForRun__When_Distribution_List_Is_Not_Set_Up__Returns_False()
        {
            // A missing variable, returned as null, must make IsDistributionScheduledForRun false.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.Find("TALBEVIA_DISTRIBUTION_LIST"))
                .Returns((string)null);

            _settings.IsDistributionScheduledForRun.Should().BeFalse();
        }

        [TestMethod]
        public void IsDistributionScheduledForRun__When_Distribution_List_Is_Set_Up__Returns_True()
        {
            // Any non-null name, for example "distribution-list", is expected to mark a run as
            // scheduled.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.Find("TALBEVIA_DISTRIBUTION_LIST"))
                .Returns("distribution-list");

            _settings.IsDistributionScheduledForRun.Should().BeTrue();
        }

        [TestMethod]
        public void ShouldDisplayAlerts__When_Silent_Variable_Is_Set__Returns_False()
        {
            // TALBEVIA_SILENT is the inverse of ShouldDisplayAlerts: true suppresses alerts.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.FindBool("TALBEVIA_SILENT"))
                .Returns(true);

            // So a FindBool result of true yields false here.
            _settings.ShouldDisplayAlerts.Should().BeFalse();
        }

        [TestMethod]
        public void ShouldDisplayAlerts__When_Silent_Variable_Is_Not_Set__Returns_True()
        {
            // When TALBEVIA_SILENT is absent (null), alerts are shown by default.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.FindBool("TALBEVIA_SILENT"))
                .Returns((bool?)null);

            _settings.ShouldDisplayAlerts.Should().BeTrue();
        }

        [TestMethod]
        public void ShouldDisplayExcelWindows__When_Visible_Variable_Is_Set__Returns_True()
        {
            // TALBEVIA_VISIBLE maps directly onto ShouldDisplayExcelWindows.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.FindBool("TALBEVIA_VISIBLE"))
                .Returns(true);

            _settings.ShouldDisplayExcelWindows.Should().BeTrue();
        }

        [TestMethod]
        public void ShouldDisplayExcelWindows__When_Visible_Variable_Is_Not_Set__Returns_False()
        {
            // When TALBEVIA_VISIBLE is absent (null), windows stay hidden by default.
            _talbeviaEnvironmentVariableManager
                .Setup(x => x.FindBool("TALBEVIA_VISIBLE"))
                .Returns((bool?)null);

            // Only an explicit true from FindBool makes Excel windows visible.
            _settings.ShouldDisplayExcelWindows.Should().BeFalse();
        }
    }
}
