/*
 * Asynchronous checks that advanced features are available for at least one workbook connection or
 * for every one; the tokens default to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface IEnsureAdvancedFeaturesAvailableForWorkbookConnections
{
    Task EnsureForAtLeastOneConnectionAsync(CancellationToken token = default);

    Task EnsureForAllConnectionsAsync(CancellationToken token = default);
}
