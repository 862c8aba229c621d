/*
 * Writes distribution parameter values into a workbook's named ranges. Workbook-level values go
 * into workbook-scoped names first, then each blueprint instance's values go into names scoped to
 * that instance's cloned worksheet. Every write first yields to the macro context, and string
 * values are stored as text.
 */
using Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Distribution
{
    public class DistributionReportParameterizer : IDistributionReportParameterizer
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IFindNamedRange _findNamedRange;

        public DistributionReportParameterizer(
            ISwitchToMacroContext switchToMacroContext,
            IFindNamedRange findNamedRange)
        {
            _switchToMacroContext = switchToMacroContext;
            _findNamedRange = findNamedRange;
        }

        public async Task RunAsync(Workbook workbook, IDistributionReportParameterizerOptions parameters)
        {
            // Set parameter in each named range
            foreach (var workbookLevelParameter in parameters.WorkbookLevelParameters)
            {
                var targetNamedRange = _findNamedRange.GetSingleWorkbookScoped(workbook, workbookLevelParameter.Key);
                await SetAsync(targetNamedRange, workbookLevelParameter.Value);
            }

            // Do the same for all blueprint instances, who are scoped to their instantiated worksheet
            foreach (var instantiatedTemplateWorksheet in parameters.InstantiatedBlueprints)
            {
                foreach (var instantiatedTemplateWorksheetParameter in instantiatedTemplateWorksheet.Parameters)
                {
                    // Scoping the lookup to the clone lets same-named ranges on different copies
                    // each receive their own tuple's value, e.g. region = North on one copy and
                    // South on another.
                    var targetNamedRange = _findNamedRange.GetSingleWorksheetScoped(
                        instantiatedTemplateWorksheet.InstantiatedWorksheet, instantiatedTemplateWorksheetParameter.Key);
                    await SetAsync(targetNamedRange, instantiatedTemplateWorksheetParameter.Value);
                }
            }
        }

        private async Task SetAsync(Range range, object value)
        {
            // Awaited before every single assignment, so each write to Value2 runs after switching
            // to the macro context, not only the first write in a batch.
            await _switchToMacroContext.YieldAsync();

            // A leading apostrophe makes Excel keep the text literally, so "007" stays "007"
            // instead of becoming the number 7.
            if (value is string)
            {
                // Ensure string isn't cast to date or number when entering
                range.Value2 = $"'{value}";
            }
            else
            {
                // Non-string values such as numbers are assigned unchanged and keep their own type
                // in the cell.
                range.Value2 = value;
            }
        }
    }
}
