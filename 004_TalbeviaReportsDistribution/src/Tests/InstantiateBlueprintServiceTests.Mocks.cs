using Moq;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
    public partial class InstantiateBlueprintServiceTests
    {
        private readonly Mock<IFindWorksheet> _findWorksheetMock;
        private readonly Mock<IDuplicateWorksheet> _duplicateWorksheetMock;
    }
}
