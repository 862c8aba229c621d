/*
 * Resolves Excel names in a worksheet or workbook scope to the ranges they refer to. The Find
 * methods look the name up through IFindName and read RefersToRange. They return null when no name
 * is found, or when the read fails with a COM error that ISpecializeComException classifies as
 * NameNotFoundComException. The Get methods wrap the Find methods and throw a scope-specific
 * exception on null.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindNamedRangeService : IFindNamedRange
    {
        private readonly IFindName _findName;
        private readonly ISpecializeComException _specializeComException;

        public FindNamedRangeService(IFindName findName, ISpecializeComException specializeComException)
        {
            _findName = findName;
            _specializeComException = specializeComException;
        }

        public Range FindSingleWorksheetScoped(Worksheet worksheet, string name)
            => TryGetRange(_findName.FindSingleWorksheetScoped(worksheet, name));

        public Range GetSingleWorksheetScoped(Worksheet worksheet, string name)
            => FindSingleWorksheetScoped(worksheet, name)
               ?? throw new NoWorksheetScopedRangeWithNameException(worksheet.Name, name);

        public Range FindSingleWorkbookScoped(Workbook workbook, string name)
            => TryGetRange(_findName.FindSingleWorkbookScoped(workbook, name));

        public Range GetSingleWorkbookScoped(Workbook workbook, string name)
            => FindSingleWorkbookScoped(workbook, name)
               ?? throw new NoWorkbookScopedRangeWithNameException(name);

        private Range TryGetRange(Name name)
        {
            if (name == null)
            {
                return null;
            }

            try
            {
                return name.RefersToRange;
            }
            catch (COMException ex) when (_specializeComException.Specialize(ex) is NameNotFoundComException)
            {
                return null;
            }
        }
    }
}
