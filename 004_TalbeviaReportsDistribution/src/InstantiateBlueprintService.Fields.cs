using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution {
    public partial class InstantiateBlueprintService {
        private readonly IFindWorksheet _findWorksheet;
        private readonly IDuplicateWorksheet _duplicateWorksheet;
    }
}
