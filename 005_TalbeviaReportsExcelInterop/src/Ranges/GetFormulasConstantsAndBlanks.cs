/*
 * Collects the formulas and constants of a range together with its blank cells. Each source
 * returns null when it finds nothing, so Find returns whichever one is non-null, the union when
 * both are present, and null when neither is.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class GetFormulasConstantsAndBlanks : IGetFormulasConstantsAndBlanks
    {
        private readonly IGetFormulasAndConstants _getFormulasAndConstants;
        private readonly IGetSpecialCells _getSpecialCells;
        private readonly IGetRangeUnion _getRangeUnion;

        public GetFormulasConstantsAndBlanks(IGetSpecialCells getSpecialCells, IGetRangeUnion getRangeUnion, IGetFormulasAndConstants getFormulasAndConstants)
        {
            _getSpecialCells = getSpecialCells;
            _getRangeUnion = getRangeUnion;
            _getFormulasAndConstants = getFormulasAndConstants;
        }
        public Microsoft.Office.Interop.Excel.Range Find(Microsoft.Office.Interop.Excel.Range range)
        {
            var formulasAndConstants = _getFormulasAndConstants.Find(range);
            var blanks = _getSpecialCells.Find(range, Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeBlanks);

            // Checking for null before uniting keeps GetUnion from being called with a missing
            // part.
            if (formulasAndConstants == null)
            {
                return blanks;
            }
            else if (blanks == null)
            {
                return formulasAndConstants;
            }

            return _getRangeUnion.GetUnion(formulasAndConstants, blanks);
        }
    }
}
