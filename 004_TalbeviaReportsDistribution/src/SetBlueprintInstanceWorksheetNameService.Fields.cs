using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
	public partial class SetBlueprintInstanceWorksheetNameService
	{
		private readonly IFindNamedRange _findNamedRange;
		private readonly ISafeSetWorksheetName _safeSetWorksheetName;
	}
}
