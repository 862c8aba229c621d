using System.Threading.Tasks;
using Talbevia.Reports.Connection.AcumaticaVersion;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// The server's OData v4 interface is there from release 2020R2 on.
    /// </summary>
    public class IsODataV4SupportedService : IIsODataV4Supported
    {
        private readonly IIs2020R2OrNewer _is2020R2OrNewer;

        public IsODataV4SupportedService(IIs2020R2OrNewer is2020R2OrNewer)
        {
            _is2020R2OrNewer = is2020R2OrNewer;
        }

        /// <summary>
        /// A server whose version can't be read counts as not supporting it.
        /// </summary>
        public async Task<bool> IsSupportedAsync()
        {
            try
            {
                return await _is2020R2OrNewer.IsNewerAsync();
            }
            catch
            {
                return false;
            }
        }
    }
}
