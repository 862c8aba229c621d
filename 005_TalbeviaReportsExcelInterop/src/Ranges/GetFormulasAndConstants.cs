/*
 * Finds the cells in a range that hold formulas or constants, using Excel's special-cells lookup
 * for each kind. When dynamic arrays are available, the formula cells are widened to the cells
 * their spills cover, clipped to the input range. Union and intersection are done by the injected
 * services. The result is null when neither lookup finds anything.
 */
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Nito.Disposables.Internals;
using XlCellType = Microsoft.Office.Interop.Excel.XlCellType;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class GetFormulasAndConstants : IGetFormulasAndConstants
    {
        private readonly IGetSpecialCells _getSpecialCells;
        private readonly IGetRangeUnion _getRangeUnion;
        private readonly IGetRangeIntersection _getRangeIntersection;
        private readonly IAreDynamicArraysSupported _areDynamicArraysSupported;
        private readonly IGetSpillInfo _getSpillInfo;

        public GetFormulasAndConstants(IGetSpecialCells getSpecialCells,
                                       IGetRangeUnion getRangeUnion,
                                       IGetRangeIntersection getRangeIntersection,
                                       IAreDynamicArraysSupported areDynamicArraysSupported,
                                       IGetSpillInfo getSpillInfo)
        {
            _getSpecialCells = getSpecialCells;
            _getRangeUnion = getRangeUnion;
            _getRangeIntersection = getRangeIntersection;
            _areDynamicArraysSupported = areDynamicArraysSupported;
            _getSpillInfo = getSpillInfo;
        }

        /// <summary>
        /// For example, if A1 holds a formula that spills to A1:A5 inside a searched range A1:C10,
        /// the formula part becomes A1:A5 before constants are added.
        /// </summary>
        public Range Find(Range range)
        {
            Range formulas = _getSpecialCells.Find(range, XlCellType.xlCellTypeFormulas);

            // Spill adjustment runs before the constants lookup and only changes the formula part
            // of the result.
            formulas = AccountForSpillRangesIfNeeded(range, formulas);

            Range constants = _getSpecialCells.Find(range, Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeConstants);

            // Either lookup may return null. Skipping the union in those cases means the union
            // service only ever gets two real ranges here.
            if (formulas == null)
            {
                return constants;
            }

            if (constants == null)
            {
                return formulas;
            }

            return _getRangeUnion.GetUnion(formulas, constants);
        }

        private Range AccountForSpillRangesIfNeeded(Range range, Range formulas)
        {
            // Without dynamic array support, spill information is never queried.
            if (!_areDynamicArraysSupported.AreDynamicArraysSupported)
            {
                return formulas;
            }

            Range additionalSpillableRange = null;

            // If no formula cells were found but the range as a whole reports spill info, every
            // cell of the input range is examined for spills instead.
            if (formulas == null && _getSpillInfo.Find(range) != null)
            {
                additionalSpillableRange = range;
            }

            Range spillRange = formulas ?? additionalSpillableRange;

            if (spillRange != null)
            {
                // Each examined cell is queried on its own, so the cost grows with the number of
                // cells. The original formula cells are kept by being prepended before the union.
                formulas = _getRangeUnion.GetUnion(spillRange.Cells
                                                             .Cast<Range>()
                                                             .Select(x =>
                                                                     {
                                                                         SpillInfo spillInfo = _getSpillInfo.Find(x);

                                                                         if (spillInfo != null)
                                                                         {
                                                                             // The spill target is intersected with the input
                                                                             // range, so cells spilled outside the searched range
                                                                             // are left out.
                                                                             return _getRangeIntersection.GetIntersection(range, spillInfo.SpillingToRange);
                                                                         }

                                                                         // A cell with no spill info, or an intersection that
                                                                         // comes back null, is dropped by WhereNotNull before
                                                                         // the union.
                                                                         return default;
                                                                     })
                                                             .Prepend(formulas)
                                                             .WhereNotNull()
                                                             .ToArray());
            }

            return formulas;
        }
    }
}
