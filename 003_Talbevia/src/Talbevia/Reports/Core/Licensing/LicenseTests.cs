using System;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.Core.Licensing
{
    [TestClass]
    public class LicenseTests
    {
        [TestMethod]
        public void GetLicenseFileNameFromUrl__Names_One_File_Per_Instance_And_One_Per_Host_For_Wildcard()
        {
            License.GetLicenseFileNameFromUrl("https://Erp.Example.com/2021R2/", isWildcardLicense: false)
                .Should().Be(License.GetLicenseFileNameFromUrl("http://erp.example.com/2021r2", isWildcardLicense: false));

            License.GetLicenseFileNameFromUrl("https://erp.example.com/2021R2", isWildcardLicense: false)
                .Should().NotBe(License.GetLicenseFileNameFromUrl("https://erp.example.com/2022R1", isWildcardLicense: false));

            License.GetLicenseFileNameFromUrl("https://erp.example.com/2021R2", isWildcardLicense: true)
                .Should().Be(License.GetLicenseFileNameFromUrl("https://erp.example.com/2022R1", isWildcardLicense: true))
                .And.NotBe(License.GetLicenseFileNameFromUrl("https://erp.example.com/2022R1", isWildcardLicense: false));
        }

        [TestMethod]
        public void NeedsRefresh__Is_True_For_A_Copy_A_Day_Old_Or_Dated_In_The_Future()
        {
            new License("a.lic") { LastRefreshDate = DateTime.Now.AddHours(-1) }.NeedsRefresh().Should().BeFalse();
            new License("a.lic") { LastRefreshDate = DateTime.Now.AddDays(-1) }.NeedsRefresh().Should().BeTrue();
            new License("a.lic") { LastRefreshDate = DateTime.Now.AddHours(1) }.NeedsRefresh().Should().BeTrue();
        }

        [TestMethod]
        public void IsValid__A_Licence_Whose_Signature_Does_Not_Verify__Is_Not_Valid()
        {
            var license = new License("a.lic") { Licensee = "Someone", Url = "https://erp.example.com/2021R2", Signature = "DEADBEEF" };
            license.Properties["Modules"] = "GL;PM";

            license.IsValid().Should().BeFalse();
        }
    }
}
