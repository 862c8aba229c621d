/*
 * Declares an async run over an Excel workbook, driven by an options object of blueprint instances
 * and workbook-level parameters.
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
