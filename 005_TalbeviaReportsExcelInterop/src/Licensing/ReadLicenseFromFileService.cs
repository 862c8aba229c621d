/*
 * Reads a license from a zipped file. It decodes the bytes as UTF-8 XML and fills a License from
 * fixed XPath locations. The file's last write time becomes the license's refresh date.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class ReadLicenseFromFileService : IReadLicenseFromFile
    {
        private readonly IGetLastFileWriteTime _getFileLastWriteTime;
        private readonly IReadBytesFromZippedFile _readBytesFromZippedFile;

        public ReadLicenseFromFileService(IGetLastFileWriteTime getFileLastWriteTime, IReadBytesFromZippedFile readBytesFromZippedFile)
        {
            _getFileLastWriteTime = getFileLastWriteTime;
            _readBytesFromZippedFile = readBytesFromZippedFile;
        }

        public async Task<License> ReadAsync(string path, CancellationToken token)
        {
            var licenseData = await _readBytesFromZippedFile.ReadAsync(path, token);

            // A null XmlResolver on both the document and the reader stops external entities and
            // DTDs from being fetched while loading.
            var doc = new XmlDocument
            {
                XmlResolver = null
            };

            var txt = new StringReader(Encoding.UTF8.GetString(licenseData));
            var xmlReader = XmlReader.Create(txt, new XmlReaderSettings { XmlResolver = null });
            doc.Load(xmlReader);

            // Each of these nodes must exist. A missing node makes InnerText throw
            // NullReferenceException, which LicenseProvider's SafeLoadLicenseAsync turns into a
            // deleted file and a LicenseLoadException.
            License license = new License(Path.GetFileName(path))
            {
                LastRefreshDate = _getFileLastWriteTime.Get(path),
                Licensee = doc.SelectSingleNode("//License/Info/Licensee").InnerText,
                Url = doc.SelectSingleNode("//License/Info/Url").InnerText,
                Signature = doc.SelectSingleNode("//License/Signature").InnerText
            };

            // Every child element of Properties becomes one entry, keyed by its Key attribute,
            // with its text as the value. A child without that attribute throws.
            foreach (XmlNode pair in doc.SelectSingleNode("//License/Info/Properties").ChildNodes)
            {
                license.Properties.Add(pair.Attributes["Key"].Value, pair.InnerText);
            }

            return license;
        }
    }
}
