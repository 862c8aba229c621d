using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.OData.Edm;
using Microsoft.OData.Edm.Csdl;
using Talbevia.Reports.OData;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// The EDM model of the connection's generic inquiries, read from their OData v4 metadata
    /// document. The model is parsed again only when the document has changed.
    /// </summary>
    public class ODataMetadataParser : IGetEdmModel
    {
        private readonly IGetODataV4Metadata _getODataV4Metadata;
        private readonly object _lockObject = new object();
        private string _parsedMetadata;
        private IEdmModel _model;

        public ODataMetadataParser(IGetODataV4Metadata getODataV4Metadata)
        {
            _getODataV4Metadata = getODataV4Metadata;
        }

        public async Task<IEdmModel> GetEdmModelAsync()
        {
            var metadata = await _getODataV4Metadata.GetAsync();

            lock (_lockObject)
            {
                if (_model == null || !string.Equals(metadata, _parsedMetadata))
                {
                    _model = Parse(metadata);
                    _parsedMetadata = metadata;
                }

                return _model;
            }
        }

        private static IEdmModel Parse(string metadata)
        {
            using (var stringReader = new StringReader(metadata))
            using (var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                if (!CsdlReader.TryParse(xmlReader, out IEdmModel model, out var errors))
                    throw new InvalidDataException("The OData metadata document could not be read: " + string.Join("; ", errors.Select(error => error.ToString())));

                return model;
            }
        }
    }
}
