/*
 * Gives each blueprint instance's cloned worksheet its final name by replacing every {parameter}
 * in the name template with the value of the same-named range scoped to that worksheet. Because it
 * reads the ranges' current values, the parameterizer must write those values before this runs.
 */
using Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Distribution
{
    public class SetBlueprintInstanceWorksheetNameService : ISetBlueprintInstanceWorksheetName
    {
        /// <summary>
        /// Captures the text between one pair of braces; that text may not contain braces itself.
        /// </summary>
        private readonly Regex _worksheetNameParameterRegex = new Regex(
            @"\{([^\{\}]*)\}", 
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly IFindNamedRange _findNamedRange;
        private readonly ISafeSetWorksheetName _safeSetWorksheetName;
        private readonly ISwitchToMacroContext _switchToMacroContext;

        public SetBlueprintInstanceWorksheetNameService(
            IFindNamedRange findNamedRange,
            ISafeSetWorksheetName safeSetWorksheetName,
            ISwitchToMacroContext switchToMacroContext)
        {
            _findNamedRange = findNamedRange;
            _safeSetWorksheetName = safeSetWorksheetName;
            _switchToMacroContext = switchToMacroContext;
        }

        public async Task SetNameAsync(IBlueprintInstance blueprintInstance)
        {
            await _switchToMacroContext.YieldAsync();

            // For "Sales {region}", where the clone's region range holds North, the result is
            // "Sales North"; text outside the braces is kept.
            var replacedWorksheetName = _worksheetNameParameterRegex.Replace(
                blueprintInstance.WorksheetNameTemplate, 
                match => {
                    var parameterName = match.Groups[1].Value;
                    var namedRange = _findNamedRange.GetSingleWorksheetScoped(blueprintInstance.InstantiatedWorksheet, parameterName);
                    // Interpolation turns an empty cell's null value into an empty string.
                    return $"{namedRange.Value2}";
                });

            _safeSetWorksheetName.SafeSetName(blueprintInstance.InstantiatedWorksheet.Parent, blueprintInstance.InstantiatedWorksheet, replacedWorksheetName);
        }
    }
}
