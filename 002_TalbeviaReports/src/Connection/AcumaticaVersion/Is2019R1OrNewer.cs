using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Release 2019R1 builds are numbered 19.100 and up.
    /// </summary>
    public class Is2019R1OrNewer : IIs2019R1OrNewer
    {
        private static readonly Version Release = new Version(19, 100);

        private readonly IGetAcumaticaVersion _getAcumaticaVersion;

        public Is2019R1OrNewer(IGetAcumaticaVersion getAcumaticaVersion)
        {
            _getAcumaticaVersion = getAcumaticaVersion;
        }

        public async Task<bool> IsNewerAsync() => await _getAcumaticaVersion.GetVersionAsync() >= Release;
    }
}
