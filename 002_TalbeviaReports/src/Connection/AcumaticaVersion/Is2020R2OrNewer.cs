using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Release 2020R2 builds are numbered 20.200 and up.
    /// </summary>
    public class Is2020R2OrNewer : IIs2020R2OrNewer
    {
        private static readonly Version Release = new Version(20, 200);

        private readonly IGetAcumaticaVersion _getAcumaticaVersion;

        public Is2020R2OrNewer(IGetAcumaticaVersion getAcumaticaVersion)
        {
            _getAcumaticaVersion = getAcumaticaVersion;
        }

        public async Task<bool> IsNewerAsync() => await _getAcumaticaVersion.GetVersionAsync() >= Release;
    }
}
