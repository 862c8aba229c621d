using System.Threading.Tasks;
using Talbevia.Reports.Connection.Sso;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// The customization project counts as installed when its version can be read. Sign-in with SSO
    /// needs it, as the OAuth client the add-in signs in as comes with it.
    /// </summary>
    public class IsCustomizationInstalledService : IIsCustomizationInstalled, ICanUseSso
    {
        private readonly IGetCustomizationProjectVersion _getCustomizationProjectVersion;

        public IsCustomizationInstalledService(IGetCustomizationProjectVersion getCustomizationProjectVersion)
        {
            _getCustomizationProjectVersion = getCustomizationProjectVersion;
        }

        public async Task<bool> IsInstalledAsync() => (await _getCustomizationProjectVersion.FindAsync()).HasValue;

        public Task<bool> CanUseSsoAsync() => IsInstalledAsync();
    }
}
