/*
 * Asynchronously checks whether a licensing switch exists for a named module.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface IHasLicensingSwitch
{
    Task<bool> HasSwitchAsync(string module, CancellationToken token = default);
}
