/*
 * Returns an unqualified Excel name, given either a Name or its reference string.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetUnqualifiedExcelName
{
string GetUnqualifiedName( Name name );
string GetUnqualifiedName( string nameReference );
}
}
