using System;

namespace Talbevia.Reports.Core.Versioning
{
    public class GetAppVersionService : IGetAppVersion
    {
        public const string InsiderChannelName = "Insider";
        public const string StableChannelName = "Stable";

        private readonly IIsInsiderChannel _isInsiderChannel;
        private readonly string _version;

        /// <summary>
        /// includeRevision: true gives all four parts of the assembly version, false leaves the
        /// revision out (e.g. "7.1.847").
        /// </summary>
        public GetAppVersionService(IIsInsiderChannel isInsiderChannel, bool includeRevision)
        {
            _isInsiderChannel = isInsiderChannel;
            _version = typeof(GetAppVersionService).Assembly.GetName().Version.ToString(includeRevision ? 4 : 3);
        }

        public string VersionWithBitness => $"{_version} ({Bitness})";

        /// <summary>
        /// The channel is read on every call, so a channel switch shows without a restart.
        /// </summary>
        public string VersionWithBitnessAndChannel =>
            $"{_version} ({Bitness}, {(_isInsiderChannel.IsInsider ? InsiderChannelName : StableChannelName)})";

        private static string Bitness => Environment.Is64BitProcess ? "64-bit" : "32-bit";
    }
}
