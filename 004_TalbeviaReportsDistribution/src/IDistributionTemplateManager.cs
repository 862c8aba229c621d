/*
 * Groups five Task-returning worksheet commands. Only ProcessAllOnWorksheetAsync takes an explicit
 * Worksheet; the others take no arguments and act on the current worksheet.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionTemplateManager
    {
        Task CreateNewDistributionWorksheetAsync();

        Task DistributeAllOnCurrentWorksheetAsync();

        Task ProcessAllOnWorksheetAsync(Worksheet worksheet);

        Task DistributeSelectedRowsOnCurrentWorksheetAsync();

        Task ValidateCurrentWorksheetAsync();
    }
}
