/*
 * Returns a worksheet name that no sheet in the workbook already uses, comparing names
 * case-insensitively. The desired name is sanitized and cut to 31 characters first. If it
 * collides, a number starting at 2 is appended, and the base is trimmed so that name plus number
 * still fits in 31 characters.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Util;
using System;
using System.Linq;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetUniqueWorksheetNameService : IGetUniqueWorksheetName
    {
        private readonly ISanitizeWorksheetName _sanitizeWorksheetName;

        public GetUniqueWorksheetNameService(ISanitizeWorksheetName sanitizeWorksheetName)
        {
            _sanitizeWorksheetName = sanitizeWorksheetName;
        }

        public string Get(Workbook workbook, string desiredName)
        {
            desiredName = _sanitizeWorksheetName.Sanitize(desiredName);
            desiredName = desiredName.Substring(0, Math.Min(desiredName.Length, 31));
            var desiredNameLowercase = desiredName.ToLowerInvariant();
            var workbookWorksheetNamesLowercase = workbook.Worksheets.Cast<Worksheet>().Select(x => x.Name.ToLowerInvariant()).ToHashSet();
            // Starts at 1 and is incremented before use, so the first suffix tried is "2".
            var uniqueNumber = 1;
            var name = desiredName;
            // Example: with sheets "data" and "Data2", "Data" becomes "Data2" and then "Data3",
            // which is returned.
            while (workbookWorksheetNamesLowercase.Contains(desiredNameLowercase))
            {
                uniqueNumber++;
                var uniqueSuffix = uniqueNumber.ToInvariantString();
                // The trimmed base is always taken from desiredName, not from the last candidate,
                // so suffixes never stack. For example, a 31-character name with suffix "10" keeps
                // only its first 29 characters.
                name = desiredName.Substring(0, Math.Min(desiredName.Length, 31 - uniqueSuffix.Length)) + uniqueSuffix;
                desiredNameLowercase = name.ToLowerInvariant();
            }
            return name;
        }
    }
}
