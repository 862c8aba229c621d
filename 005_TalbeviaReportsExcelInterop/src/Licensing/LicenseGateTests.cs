using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    /// <summary>
    /// The licence gate before a distribution, through the add-in's container, for a workbook with
    /// one ERP connection whose licence is a cached file (fresh, so nothing is downloaded; its
    /// signature doesn't verify, so it is not valid). Replaced host seams: the app data folder,
    /// the workbook's loaded connections and the progress dialog (never reached).
    /// </summary>
    [TestClass]
    public class LicenseGateTests
    {
        private const string Url = "https://erp.example.com/2021R2";
        private readonly string _appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // A username of its own keeps the process-wide connection scope pool from sharing a scope.
        private readonly AcumaticaConnection _connection = new AcumaticaConnection("ERP", Url, "Company", Guid.NewGuid().ToString("N"), "secret", ConnectionStatus.Connected);
        private readonly Mock<IStartLongRunningProcess> _distribution = new Mock<IStartLongRunningProcess>();
        private readonly Mock<Worksheet> _list = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
        private string LicenseFile => Path.Combine(_appData, "Licenses", License.GetLicenseFileNameFromUrl(Url, isWildcardLicense: false));

        [TestInitialize]
        public void Initialize()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile));
            var application = new Mock<Application> { DefaultValue = DefaultValue.Mock };
            application.SetupGet(x => x.ActiveWorkbook).Returns(Mock.Of<Workbook>(x => x.Name == "Report.xlsx"));
            ServiceLocator.Container = ContainerForTests.Build(application.Object, b =>
            {
                b.RegisterInstance(Mock.Of<IGetTalbeviaAppDataPath>(x => x.GetOrCreate() == _appData));
                b.RegisterInstance(Mock.Of<IWorkbookConnectionsManager>(x => x.GetLoadedConnections("Report.xlsx") == new[] { _connection }));
                b.RegisterInstance(_distribution.Object);
            });
        }

        [TestCleanup]
        public async Task Cleanup()
        {
            await ConnectionScopeManager.RemoveAndDisposeScopeIfNeededAsync(_connection.Identifier);
            ServiceLocator.Container.Dispose();
            ServiceLocator.Container = null;
            Directory.Delete(_appData, true);
        }

        [TestMethod]
        public async Task ProcessAllOnWorksheetAsync__Licence_Lists_The_Restriction_Module__Throws_ModuleNotLicensed_And_Does_Not_Distribute()
        {
            // The gate refuses on the restriction module XX; it doesn't consult IsValid.
            WriteLicense("<Property Key=\"Modules\">GL;XX</Property><Property Key=\"ExpirationDate\">2099-12-31</Property>");

            Func<Task> distribute = () => ServiceLocator.Container.Resolve<IDistributionTemplateManager>().ProcessAllOnWorksheetAsync(_list.Object);

            (await distribute.Should().ThrowAsync<ModuleNotLicensedException>()).Which.ConnectionUrl.Should().Be(Url);
            // The licence was read from the file, not downloaded, and it is in date but not valid.
            ServiceLocator.Container.Resolve<ILicenseStatusProvider>().FindCachedLicenseStatus(Url)
                .Should().BeEquivalentTo(new { IsLoaded = true, IsValid = false, IsExpired = false });
            _distribution.VerifyNoOtherCalls();
            _list.VerifyNoOtherCalls();
        }

        [TestMethod]
        public async Task EnsureForAllConnectionsAsync__Licence_File_Unreadable__Deletes_It_And_Throws_LicenseLoad()
        {
            WriteLicense("<Property Key=\"Modules\">GL</Property><Property Key=\"Modules\">XX</Property>");

            Func<Task> ensure = () => ServiceLocator.Container.Resolve<IEnsureAdvancedFeaturesAvailableForWorkbookConnections>().EnsureForAllConnectionsAsync();

            await ensure.Should().ThrowAsync<LicenseLoadException>();
            File.Exists(LicenseFile).Should().BeFalse();
        }

        private void WriteLicense(string properties)
        {
            using var archive = new ZipArchive(File.Create(LicenseFile), ZipArchiveMode.Create);
            using var entry = new StreamWriter(archive.CreateEntry("license.xml").Open(), new UTF8Encoding(false));
            entry.Write($"<License><Info><Licensee>Contoso</Licensee><Url>{Url}</Url><Properties>{properties}</Properties></Info><Signature>DEADBEEF</Signature></License>");
        }
    }
}
