/*
 * Exposes the current Excel selection and checks whether any formula in it uses one of a list of
 * function names. The check first trims the selection to the worksheet's used range, so cells
 * outside that range are never visited. The per-function text match is delegated to the
 * function-detection service.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the currently selected range.
    /// </summary>
    public class GetExcelSelectionService: IGetExcelSelection
    {
        private readonly IGetExcelApplication _excelApplication;
        private readonly IGetIntersectionWithWorksheetUsedRange _intersectionWithWorksheetUsedRange;
        private readonly IDoesContainFunctionService _doesContainFunction;

        public GetExcelSelectionService(IGetExcelApplication excelApplication, 
            IGetIntersectionWithWorksheetUsedRange intersectionWithWorksheetUsedRange, IDoesContainFunctionService doesContainFunction)
        {
            _excelApplication = excelApplication;
            _intersectionWithWorksheetUsedRange = intersectionWithWorksheetUsedRange;
            _doesContainFunction = doesContainFunction;
        }


        /// <summary>
        /// The direct cast throws when the selection is some other object. The method below uses a
        /// type pattern instead, so it returns false in that case.
        /// </summary>
        public Range Selection => (Range) _excelApplication.Application.Selection;

        public bool HasAnyCellsInSelectionContainingOneOfFormulas(IReadOnlyList<string> formulaNames)
        {
            if (_excelApplication.Application.Selection is Range selection)
            {
                var intersection = _intersectionWithWorksheetUsedRange.Get(selection);
                if (intersection != null)
                {
                    // Any stops at the first matching cell. Cells without a formula are skipped
                    // before any function name is tested.
                    return intersection.Cast<Range>().Any(x => x.HasFormula
                                                               && formulaNames.Any(functionName => 
                                                                   _doesContainFunction.DoesContainFunction(x.Formula as string, functionName)));
                }
            }
            // Also reached when the selection has no overlap with the used range.
            return false;
        }
    }
}
