using System;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Licensing;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// Checks the licence of the connection whose scope it is resolved in, and throws
    /// ModuleNotLicensedException where it does not allow the use.
    /// </summary>
    public class LicenseValidator : IValidateLicense
    {
        private readonly IAcumaticaConnection _connection;
        private readonly ILicenseStatusProvider _licenseStatusProvider;
        private readonly IGetAdvancedFeaturesAvailable _getAdvancedFeaturesAvailable;

        public LicenseValidator(IAcumaticaConnection connection, ILicenseStatusProvider licenseStatusProvider, IGetAdvancedFeaturesAvailable getAdvancedFeaturesAvailable)
        {
            _connection = connection;
            _licenseStatusProvider = licenseStatusProvider;
            _getAdvancedFeaturesAvailable = getAdvancedFeaturesAvailable;
        }

        /// <summary>
        /// An entity without a module needs no licence; otherwise the licence must be valid, not
        /// expired, and list the module (compared without regard to case).
        /// </summary>
        public async Task ValidateLicensedModuleAsync(AcumaticaEntityAttribute entityAttribute)
        {
            if (string.IsNullOrEmpty(entityAttribute.Module))
            {
                return;
            }

            var licenseStatus = await _licenseStatusProvider.GetLicenseStatusAsync(_connection.Url);
            var isLicensed = licenseStatus.IsValid
                && !licenseStatus.IsExpired
                && licenseStatus.LicensedModules.Contains(entityAttribute.Module, StringComparer.OrdinalIgnoreCase);

            if (!isLicensed)
            {
                throw new ModuleNotLicensedException(_connection.Url, entityAttribute.Module);
            }
        }

        public Task ValidateAdvancedFeaturesRestrictedAsync()
        {
            return _getAdvancedFeaturesAvailable.EnsureAsync();
        }
    }
}
