/*
 * Unit tests for LicenseToStatusConverter. Each builds a License with a fixed file name and URL,
 * sets at most one property, and checks one field of the converted status. Together they fix the
 * defaults for missing properties: no modules, MinValue expiration that counts as expired, and
 * null worksheet and cell limits. They also fix how present values parse: semicolon-separated
 * modules, an invariant-culture date, and integer limits.
 */
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using Talbevia.Reports.Core.Licensing;
using Autofac.Extras.Moq;
using Talbevia.Reports.Core.Filesystem;
using System.IO;
using System.Text;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    [TestClass]
    public class LicenseToStatusConverterTests : AutoMockingTestsBase
    {
        private const string _filename = "filename";
        private const string _url = "https://test.reports.example/2021R2";

        private readonly LicenseToStatusConverter _service;

        public LicenseToStatusConverterTests()
        {
            _service = Mocker.Create<LicenseToStatusConverter>();
        }

        [TestMethod]
        public void Properly_Parses_Modules()
        {
            // Arrange
            var license = new License(_filename)
            {
                Url = _url
            };

            // Equal checks order too, so modules must come back in the order they appear in the
            // string.
            license.Properties["Modules"] = "GL;PM;GI";

            // Act
            var status = _service.Convert(license);

            // Assert
            status.LicensedModules.Should().Equal("GL", "PM", "GI");
        }

        [TestMethod]
        public void Leaves_Modules_Empty_If_Modules_Missing_In_License_Properties()
        {
            // Arrange
            var license = new License(_filename)
            {
                Url = _url
            };

            // Act
            var status = _service.Convert(license);

            // Assert
            status.LicensedModules.Should().BeEmpty();
        }

        [TestMethod]
        public void Properly_Parses_Expiration_Date()
        {
            // Arrange
            var license = new License(_filename)
            {
                Url = _url
            };

            // An ISO date far in the future keeps IsExpired false no matter when the test runs.
            license.Properties["ExpirationDate"] = "2099-02-28";

            // Act
            var status = _service.Convert(license);

            // Assert
            status.ExpirationDate.Date.Should().Be(new DateTime(2099, 2, 28));
            // IsExpired is checked together with the date because it is derived from
            // ExpirationDate against today.
            status.IsExpired.Should().BeFalse();
        }


        [TestMethod]
        public void Makes_License_Expired_If_Expiration_Date_Not_Specified_In_Properties()
        {
            // Arrange
            var license = new License(_filename)
            {
                Url = _url
            };

            // Act
            var status = _service.Convert(license);

            // Assert
            status.ExpirationDate.Should().Be(DateTime.MinValue);
            // Without a date the converter keeps DateTime.MinValue, which is before any today, so
            // the license counts as expired.
            status.IsExpired.Should().BeTrue();
        }

        [TestMethod]
        public void Sets_Maximum_Number_Of_Cells_If_Specified_In_Properties()
        {
            var license = new License(_filename)
            {
                Url = _url
            };

            // The value is stored as a string. The converter must parse it with int.TryParse to
            // get 42.
            license.Properties["MaxTalbeviaCells"] = "42";
            var status = _service.Convert(license);

            status.MaximumNumberOfTalbeviaCells.Should().Be(42);
        }

        [TestMethod]
        public void Sets_Maximum_Number_Of_Cells_As_Null_If_Not_Specified_In_Properties()
        {
            var license = new License(_filename)
            {
                Url = _url
            };

            // No MaxTalbeviaCells property is set, so GetIntProperty finds nothing and returns
            // null rather than zero.
            var status = _service.Convert(license);

            status.MaximumNumberOfTalbeviaCells.Should().BeNull();
        }

        [TestMethod]
        public void Sets_Maximum_Number_Of_Worksheets_If_Specified_In_Properties()
        {
            var license = new License(_filename)
            {
                Url = _url
            };

            // The property key is "MaxSheets", which the converter maps to
            // MaximumNumberOfWorksheets.
            license.Properties["MaxSheets"] = "42";
            var status = _service.Convert(license);

            status.MaximumNumberOfWorksheets.Should().Be(42);
        }

        [TestMethod]
        public void Sets_Maximum_Number_Of_Worksheets_As_Null_If_Not_Specified_In_Properties()
        {
            var license = new License(_filename)
            {
                Url = _url
            };

            // No MaxSheets property is set, so the worksheet limit stays null rather than zero.
            var status = _service.Convert(license);

            status.MaximumNumberOfWorksheets.Should().BeNull();
        }
    }
}
