using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.NX.Tools.Interop
{
    public class DoesWorkbookContainAttachmentFormulas : IDoesWorkbookContainAttachmentFormulas
    {
        private readonly AttachmentFormulaHelper _attachmentFormulaHelper = new();
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IFindWorksheet _findWorksheet;
        private readonly IGetSpecialCells _getSpecialCells;

        public DoesWorkbookContainAttachmentFormulas(ISwitchToMacroContext switchToMacroContext, IFindWorksheet findWorksheet, IGetSpecialCells getSpecialCells)
        {
            _switchToMacroContext = switchToMacroContext;
            _findWorksheet = findWorksheet;
            _getSpecialCells = getSpecialCells;
        }

        public async Task<bool> VerifyAsync(Workbook workbook, IReadOnlyCollection<string> selectedTabs)
        {
            await _switchToMacroContext.YieldAsync();

            foreach (var tab in selectedTabs)
            {
                // A tab that is not a worksheet of this workbook has no formulas to check.
                var worksheet = _findWorksheet.Find(workbook, tab);
                var formulaCells = worksheet is null ? null : _getSpecialCells.Find(worksheet.UsedRange, XlCellType.xlCellTypeFormulas);
                if (formulaCells is null)
                    continue;

                // The formulas of a multi-area range are read area by area, because Formula2
                // returns only the first area's.
                foreach (Range area in formulaCells.Areas)
                {
                    foreach (var formula in area.GetFormula2AsMatrix())
                    {
                        if (formula is string text && _attachmentFormulaHelper.ContainsTalbeviaFunction(text))
                            return true;
                    }
                }
            }

            return false;
        }
    }
}
