using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Release 2021R1 builds are numbered 21.100 and up.
    /// </summary>
    public class Is2021R1OrNewer : IIs2021R1OrNewer
    {
        private static readonly Version Release = new Version(21, 100);

        private readonly IGetAcumaticaVersion _getAcumaticaVersion;

        public Is2021R1OrNewer(IGetAcumaticaVersion getAcumaticaVersion)
        {
            _getAcumaticaVersion = getAcumaticaVersion;
        }

        public async Task<bool> IsNewerAsync() => await _getAcumaticaVersion.GetVersionAsync() >= Release;
    }
}
