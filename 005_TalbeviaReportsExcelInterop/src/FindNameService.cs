/*
 * Looks up defined names in an Excel workbook or worksheet by their unqualified text, compared
 * case-insensitively against one or more wanted names. The FindAll variants check the main thread,
 * take names from the workbook collector or from the worksheet's own Names, and return a deferred
 * filter. The FindSingle variants turn that filter into an array and pick one result. Workbook
 * scope is decided by the name's Parent not being a Worksheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindNameService : IFindName
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetAllWorkbookNames _getNames;
        private readonly IGetUnqualifiedExcelName _getUnqualifiedExcelName;

        public FindNameService(IMainThreadAssert mainThreadAssert, IGetAllWorkbookNames getNames, IGetUnqualifiedExcelName getUnqualifiedExcelName)
        {
            _mainThreadAssert = mainThreadAssert;
            _getNames = getNames;
            _getUnqualifiedExcelName = getUnqualifiedExcelName;
        }

        public IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAll(Microsoft.Office.Interop.Excel.Workbook workbook, params string[] names)
        {
            // The thread check runs at call time, but the Where below is deferred, so the matching
            // runs only when the caller enumerates the result.
            _mainThreadAssert.EnsureThreadIsMain();

            return _getNames.Get(workbook).Where(excelName => DoesAnyDesiredNameMatch(excelName, names));
        }

        public Microsoft.Office.Interop.Excel.Name FindSingle(Microsoft.Office.Interop.Excel.Workbook workbook, string desiredName)
        {
            // ToArray enumerates once so the matches can be counted: none gives null and more than
            // one throws. FindAll covers both scopes, so a name defined on a sheet and on the
            // workbook counts as two.
            var matchedNames = FindAll(workbook, desiredName).ToArray();

            if (matchedNames.Length == 0)
            {
                return null;
            }

            if (matchedNames.Length > 1)
            {
                throw new MoreThanOneRangeWithNameExistsInWorkbookException(desiredName);
            }

            return matchedNames[0];
        }

        public IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAllWorksheetScoped(Microsoft.Office.Interop.Excel.Worksheet worksheet, params string[] names)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            return worksheet.Names.Cast<Microsoft.Office.Interop.Excel.Name>().Where(excelName => DoesAnyDesiredNameMatch(excelName, names));
        }

        public Microsoft.Office.Interop.Excel.Name FindSingleWorksheetScoped(Microsoft.Office.Interop.Excel.Worksheet worksheet, string name)
        {
            // Several matches do not throw here; the first in the worksheet's Names order is
            // returned.
            var matchedNames = FindAllWorksheetScoped(worksheet, name).ToArray();

            if (matchedNames.Length == 0)
            {
                return null;
            }

            return matchedNames[0];
        }

        public IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAllWorkbookScoped(Microsoft.Office.Interop.Excel.Workbook workbook, params string[] names)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            // A name whose Parent is anything other than a Worksheet, such as the Workbook, counts
            // as workbook-scoped.
            return _getNames.Get(workbook).Where(excelName => !(excelName.Parent is Microsoft.Office.Interop.Excel.Worksheet) && DoesAnyDesiredNameMatch(excelName, names));
        }

        public Microsoft.Office.Interop.Excel.Name FindSingleWorkbookScoped(Microsoft.Office.Interop.Excel.Workbook workbook, string name)
        {
            var matchedNames = FindAllWorkbookScoped(workbook, name).ToArray();

            if (matchedNames.Length == 0)
            {
                return null;
            }

            return matchedNames[0];
        }

        private bool DoesAnyDesiredNameMatch(Microsoft.Office.Interop.Excel.Name excelName, IEnumerable<string> desiredNames)
        {
            // Any returns false for an empty list, so passing no names yields nothing. The
            // unqualified form is fetched again for each desired name tried. For example, "first"
            // equals "FIRST" under OrdinalIgnoreCase, but "first" and "first " differ.
            return desiredNames.Any(desiredName => _getUnqualifiedExcelName.GetUnqualifiedName(excelName).Equals(desiredName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
