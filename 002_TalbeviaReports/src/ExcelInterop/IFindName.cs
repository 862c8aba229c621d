/*
 * Looks up Excel Name objects in a workbook or worksheet: the plural methods accept any number of
 * names through params and return sequences, while the singular ones return a single Name.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IFindName
{
IEnumerable< Name > FindAllWorkbookScoped( Workbook workbook , params string[] names );
IEnumerable< Name > FindAll( Workbook workbook , params string[] names );
IEnumerable< Name > FindAllWorksheetScoped( Worksheet worksheet , params string[] names );
Name FindSingle( Workbook workbook , string desiredName );
Name FindSingleWorksheetScoped( Worksheet worksheet , string name );
Name FindSingleWorkbookScoped( Workbook workbook , string name );
}
}
