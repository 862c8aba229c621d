using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Release 2018R2 builds are numbered 18.200 and up.
    /// </summary>
    public class Is2018R2OrNewer : IIs2018R2OrNewer
    {
        private static readonly Version Release = new Version(18, 200);

        private readonly IGetAcumaticaVersion _getAcumaticaVersion;

        public Is2018R2OrNewer(IGetAcumaticaVersion getAcumaticaVersion)
        {
            _getAcumaticaVersion = getAcumaticaVersion;
        }

        public async Task<bool> IsNewerAsync() => await _getAcumaticaVersion.GetVersionAsync() >= Release;
    }
}
