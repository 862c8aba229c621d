/*
 * Writes report parameters into named ranges of an Excel workbook. Workbook-level values go into
 * workbook-scoped names, then each instantiated blueprint's string values go into worksheet-scoped
 * names on that blueprint's own worksheet. Every write passes through SetAsync, which yields to
 * the macro context and then picks a text-forced or raw assignment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Util;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionReportParameterizer : IDistributionReportParameterizer
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;

        public DistributionReportParameterizer(ISwitchToMacroContext switchToMacroContext, IFindNamedRange findNamedRange)
        {
            _switchToMacroContext = switchToMacroContext;
            _findNamedRange = findNamedRange;
        }

        /// <summary>
        /// Writes run strictly one at a time, each awaited before the next, with workbook-level
        /// parameters always before blueprint parameters and one name lookup per key.
        /// </summary>
        public async Task RunAsync(Workbook workbook, IDistributionReportParameterizerOptions parameters)
        {
            foreach (KeyValuePair<string, object> workbookParameter in parameters.WorkbookLevelParameters)
            {
                await SetAsync(_findNamedRange.GetSingleWorkbookScoped(workbook, workbookParameter.Key), workbookParameter.Value);
            }

            foreach (IBlueprintInstance blueprintInstance in parameters.InstantiatedBlueprints)
            {
                foreach (KeyValuePair<string, string> worksheetParameter in blueprintInstance.Parameters)
                {
                    await SetAsync(
                        _findNamedRange.GetSingleWorksheetScoped(blueprintInstance.InstantiatedWorksheet, worksheetParameter.Key),
                        worksheetParameter.Value);
                }
            }
        }

        private async Task SetAsync(Range range, object value)
        {
            // Prevent issues when writing dates in German Excel (writes changes to english date format)
            await _switchToMacroContext.YieldAsync();

            // A string gets a leading apostrophe so Excel stores it as text. For example, "0042"
            // stays "0042" instead of becoming 42. The apostrophe is skipped when the cell's
            // current value counts as a number, and non-string values are assigned unchanged.
            if (value is string && !ObjectExtensions.IsNumber(range.Value2))
            {
                range.Value2 = $"'{value}";
            }
            else
            {
                range.Value2 = value;
            }
        }
    }
}
