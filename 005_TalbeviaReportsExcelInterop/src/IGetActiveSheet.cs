/*
 * Returns the active Worksheet through both a Get method and a Find method.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetActiveSheet
    {
        Worksheet GetActiveSheet();

        Worksheet FindActiveSheet();
    }
}
