/*
 * Builds a worksheet's name from its blueprint instance's name template and applies it. Each
 * {parameter} placeholder in the template is replaced by the Value2 of the worksheet-scoped named
 * range of that name on the instantiated sheet. The result goes to the injected name setter
 * together with the sheet's parent. All of this runs after yielding to the macro context, so every
 * Excel lookup happens there.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop;
using ISwitchToMacroContext = Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext;

namespace Talbevia.Reports.Distribution
{
	public partial class SetBlueprintInstanceWorksheetNameService : ISetBlueprintInstanceWorksheetName
	{
		private readonly ISwitchToMacroContext _switchToMacroContext;
		/// <summary>
		/// Matches one brace pair with no brace inside, capturing the name; for "P&amp;L {branch}",
		/// group 1 is "branch".
		/// </summary>
		private readonly Regex _worksheetNameParameterRegex = new Regex(@"\{([^\{\}]*)\}", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		public SetBlueprintInstanceWorksheetNameService(IFindNamedRange findNamedRange, ISafeSetWorksheetName safeSetWorksheetName,
		                                                ISwitchToMacroContext switchToMacroContext)
		{
			_findNamedRange = findNamedRange;
			_safeSetWorksheetName = safeSetWorksheetName;
			_switchToMacroContext = switchToMacroContext;
		}

		public async Task SetNameAsync(IBlueprintInstance blueprintInstance)
		{
			await _switchToMacroContext.YieldAsync();

			var desiredWorksheetName = _worksheetNameParameterRegex.Replace(blueprintInstance.WorksheetNameTemplate, match =>
			{
				var parameterName = match.Groups[1].Value;
				var parameterRange = _findNamedRange.GetSingleWorksheetScoped(blueprintInstance.InstantiatedWorksheet, parameterName);

				// A null Value2 interpolates to an empty string, so that placeholder simply
				// disappears.
				return $"{parameterRange.Value2}";
			});

			_safeSetWorksheetName.SafeSetName(blueprintInstance.InstantiatedWorksheet.Parent, blueprintInstance.InstantiatedWorksheet, desiredWorksheetName);
		}
	}
}
