/*
 * Resolves Excel names scoped to a single worksheet or to a whole workbook into ranges. IFindName
 * does the name lookup, and TryGetRange turns the found name into its range. The Find methods
 * return null on a miss; the Get methods throw an exception that carries the sheet or requested
 * name.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindNamedRangeService : IFindNamedRange
    {
        private readonly IFindName _findName;
        private readonly ISpecializeComException _specializeComException;

        public FindNamedRangeService(
            IFindName findName,
            ISpecializeComException specializeComException)
        {
            _findName = findName;
            _specializeComException = specializeComException;
        }

        public Range? FindSingleWorksheetScoped(Worksheet worksheet, string name)
        {
            var excelName = _findName.FindSingleWorksheetScoped(worksheet, name);
            return TryGetRange(excelName);
        }

        public Range GetSingleWorksheetScoped(Worksheet worksheet, string name)
        {
            return FindSingleWorksheetScoped(worksheet, name)
                   ?? throw new NoWorksheetScopedRangeWithNameException(worksheet.Name, name);
        }

        public Range? FindSingleWorkbookScoped(Workbook workbook, string name)
        {
            var excelName = _findName.FindSingleWorkbookScoped(workbook, name);
            return TryGetRange(excelName);
        }

        public Range GetSingleWorkbookScoped(Workbook workbook, string name)
        {
            return FindSingleWorkbookScoped(workbook, name)
                   ?? throw new NoWorkbookScopedRangeWithNameException(name);
        }

        /// <summary>
        /// Returns null in two cases: when no name was found, and when reading RefersToRange fails
        /// with a COM error that ISpecializeComException classifies as NameNotFoundComException.
        /// Any other COM error propagates to the caller.
        /// </summary>
        private Range? TryGetRange(Microsoft.Office.Interop.Excel.Name? name)
        {
            if (name == null)
            {
                return null;
            }

            try
            {
                // Reading RefersToRange fails with a COM error when the name refers to something
                // other than a range, such as a constant or a formula.
                return name.RefersToRange;
            }
            catch (COMException e) when (_specializeComException.Specialize(e) is NameNotFoundComException)
            {
                return null;
            }
        }
    }
}
