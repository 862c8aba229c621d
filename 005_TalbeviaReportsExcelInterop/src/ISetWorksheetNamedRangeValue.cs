/*
 * Writes a value of any type into the range that a named range of the given worksheet refers to.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface ISetWorksheetNamedRangeValue
    {
        void Set(
            Worksheet worksheet,
            string rangeName,
            object value);
    }
}
