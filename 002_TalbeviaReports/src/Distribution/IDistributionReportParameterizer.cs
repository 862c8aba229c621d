/*
 * Runs an async parameterization pass over a workbook using the given options.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionReportParameterizer
    {
        Task RunAsync(Workbook workbook, IDistributionReportParameterizerOptions parameters);
    }
}
