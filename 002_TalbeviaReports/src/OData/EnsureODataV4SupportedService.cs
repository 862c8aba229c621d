using System.Globalization;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.OData
{
    public class EnsureODataV4SupportedService : IEnsureODataV4Supported
    {
        /// <summary>
        /// Stands for the ERP's name in the message, as the other messages call it.
        /// </summary>
        private const string ErpName = "ERP";

        private readonly IAcumaticaConnection _connection;
        private readonly IIsODataV4Supported _isODataV4Supported;

        public EnsureODataV4SupportedService(IAcumaticaConnection connection, IIsODataV4Supported isODataV4Supported)
        {
            _connection = connection;
            _isODataV4Supported = isODataV4Supported;
        }

        /// <summary>
        /// Throws a message for the user naming the connection when the server lacks OData v4.
        /// </summary>
        public async Task EnsureSupportedAsync()
        {
            if (!await _isODataV4Supported.IsSupportedAsync())
            {
                throw new TalbeviaException(string.Format(CultureInfo.CurrentCulture, Resources.ODatav4FunctionalityNotAvailableForConnectionP0OnlyP1OEMName2020R2OrNewer, _connection.Name, ErpName));
            }
        }
    }
}
