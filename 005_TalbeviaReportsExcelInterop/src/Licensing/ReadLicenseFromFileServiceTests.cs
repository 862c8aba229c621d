/*
 * Tests that ReadLicenseFromFileService turns the bytes read from a zipped license file into a
 * license object, with the licensee, URL, signature and a property dictionary. The byte reader and
 * the file-time lookup are mocks, so no file system access occurs.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    [TestClass]
    public class ReadLicenseFromFileServiceTests : AutoMockingTestsBase
    {
        private const string _filename = "filename.txt";
        private const string _path = "c:\\temp\\filename.txt";

        /// <summary>
        /// Returned for _path by the write-time mock; the test below never asserts on it.
        /// </summary>
        private readonly DateTime _lastWriteTime = new DateTime(2010, 2, 28);

        private readonly Mock<IReadBytesFromZippedFile> _readBytesFromZippedFile;
        private readonly Mock<IGetLastFileWriteTime> _getLastFileWriteTime;
        private readonly ReadLicenseFromFileService _service;

        public ReadLicenseFromFileServiceTests()
        {
            _readBytesFromZippedFile = Mocker.Mock<IReadBytesFromZippedFile>();
            _getLastFileWriteTime = Mocker.Mock<IGetLastFileWriteTime>();
            _getLastFileWriteTime
                .Setup(x => x.Get(_path))
                .Returns(_lastWriteTime);

            // Mocks are registered before Create, so the service under test receives these exact
            // instances through its constructor.
            _service = Mocker.Create<ReadLicenseFromFileService>();
        }

        [TestMethod]
        public async Task Properly_Reads_License_Xml()
        {
            // The stub matches only this path and CancellationToken.None, so the service must pass
            // the same token through to the reader.
            _readBytesFromZippedFile
                .Setup(x => x.ReadAsync(_path, CancellationToken.None))
                .ReturnsAsync(Encoding.UTF8.GetBytes(TestFileContent.TestLicense));

            var license = await _service.ReadAsync(_path, CancellationToken.None);

            license.Licensee.Should().Be("John Doe");
            license.Url.Should().Be("https://test.talbevia.com/2021R2");
            license.Signature.Should().Be("DEADBEEF");
            // Exactly two properties are expected, so extra entries parsed from
            // TestFileContent.TestLicense would fail the test.
            license.Properties.Should().HaveCount(2);
            license.Properties["Property1"].Should().Be("Value1");
            license.Properties["Property2"].Should().Be("Value2");
        }
    }
}
