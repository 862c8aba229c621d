/*
 * Strips everything up to the last '!' from an Excel name, so "Workbook!Worksheet!Name" yields
 * "Name"; a name without '!' is returned unchanged.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetUnqualifiedExcelNameService: IGetUnqualifiedExcelName
    {
        public string GetUnqualifiedName(Name name)
            => GetUnqualifiedName(name.Name);

        public string GetUnqualifiedName(string name)
        {
            int exclamationMarkIndex = name.LastIndexOf('!');
            if (exclamationMarkIndex == -1)
                return name;
            return name.Substring(exclamationMarkIndex + 1);
        }
    }
}
