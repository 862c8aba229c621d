using Moq;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution.Tests
{
	public partial class SetBlueprintInstanceWorksheetNameServiceTests
	{
		private readonly Mock<IFindNamedRange> _findNamedRangeMock;
		private readonly Mock<ISafeSetWorksheetName> _safeSetWorksheetNameMock;
	}
}
