/*
 * Renames a worksheet within its workbook from a name that, as its unsafeName parameter says, may
 * not be valid.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface ISafeSetWorksheetName
    {
        void SafeSetName(
            Workbook workbook, 
            Worksheet worksheet, 
            string unsafeName);
    }
}
