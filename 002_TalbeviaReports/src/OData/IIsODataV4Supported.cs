/*
 * Asynchronously reports, as a boolean, whether OData version 4 is supported.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.OData
{
    public interface IIsODataV4Supported
    {
        Task<bool> IsSupportedAsync();
    }
}
