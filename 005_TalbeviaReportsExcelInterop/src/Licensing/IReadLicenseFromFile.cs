/*
 * Reads a License asynchronously from a file path; here the token is required, not optional.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface IReadLicenseFromFile
{
    Task<License> ReadAsync(
        string path,
        CancellationToken token);
}
