using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// An update is required when the installed customization project is older than the latest one
    /// published. Without an installed project, or when either version is unknown, none is.
    /// </summary>
    public class IsCustomizationUpdateRequiredService : IIsCustomizationUpdateRequired
    {
        private readonly IGetCustomizationProjectVersion _getCustomizationProjectVersion;
        private readonly IGetLatestAvailableCustomizationVersion _getLatestAvailableCustomizationVersion;

        public IsCustomizationUpdateRequiredService(
            IGetCustomizationProjectVersion getCustomizationProjectVersion,
            IGetLatestAvailableCustomizationVersion getLatestAvailableCustomizationVersion)
        {
            _getCustomizationProjectVersion = getCustomizationProjectVersion;
            _getLatestAvailableCustomizationVersion = getLatestAvailableCustomizationVersion;
        }

        public async Task<bool> IsRequiredAsync()
        {
            var installedVersion = await _getCustomizationProjectVersion.FindAsync();

            if (installedVersion == null)
            {
                return false;
            }

            var latestVersion = await _getLatestAvailableCustomizationVersion.FindAsync();

            return latestVersion.HasValue && installedVersion.Value < latestVersion.Value;
        }
    }
}
