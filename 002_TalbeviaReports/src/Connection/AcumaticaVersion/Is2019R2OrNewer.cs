using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Release 2019R2 builds are numbered 19.200 and up.
    /// </summary>
    public class Is2019R2OrNewer : IIs2019R2OrNewer
    {
        private static readonly Version Release = new Version(19, 200);

        private readonly IGetAcumaticaVersion _getAcumaticaVersion;

        public Is2019R2OrNewer(IGetAcumaticaVersion getAcumaticaVersion)
        {
            _getAcumaticaVersion = getAcumaticaVersion;
        }

        public async Task<bool> IsNewerAsync() => await _getAcumaticaVersion.GetVersionAsync() >= Release;
    }
}
