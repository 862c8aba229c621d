/*
 * Asynchronous license checks: one for an entity attribute's module and one for advanced features.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Service
{
    public interface IValidateLicense
    {
        Task ValidateLicensedModuleAsync(AcumaticaEntityAttribute entityAttribute);
        Task ValidateAdvancedFeaturesRestrictedAsync();
    }
}
