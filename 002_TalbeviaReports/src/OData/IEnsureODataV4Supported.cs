/*
 * Awaitable operation with no return value that ensures OData v4 support.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.OData
{
    public interface IEnsureODataV4Supported
    {
        Task EnsureSupportedAsync();
    }
}
