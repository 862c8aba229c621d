/*
 * Strips the qualification from an Excel name, accepting either a Name object or its reference
 * string.
 */
using Microsoft.Office.Interop.Excel;
using Name = Microsoft.Office.Interop.Excel.Name;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetUnqualifiedExcelName
{
    string GetUnqualifiedName(Name name);

    string GetUnqualifiedName(string nameReference);
}
