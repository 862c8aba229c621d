using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop;

public class DuplicateWorksheetService : IDuplicateWorksheet
{
    private readonly IMainThreadAssert _mainThreadAssert;
    private readonly IFindWorksheet _findWorksheet;

    public DuplicateWorksheetService(IMainThreadAssert mainThreadAssert, IFindWorksheet findWorksheet)
    {
        _mainThreadAssert = mainThreadAssert;
        _findWorksheet = findWorksheet;
    }

    /// <summary>
    /// Must run on Excel's main thread and is checked first, before any COM call. The copy is
    /// looked up by position, so the source index must be read before Copy shifts it.
    /// </summary>
    public Worksheet DuplicateBefore(Worksheet worksheet)
    {
        _mainThreadAssert.EnsureThreadIsMain();

        // After Copy the source moves one place right, so index 3 before the call now holds the
        // copy.
        var indexBefore = worksheet.Index;

        worksheet.Copy(worksheet); // Inserts a copy before "worksheet"

        Worksheet? result = _findWorksheet.Get(worksheet.Parent, indexBefore); // The copy created by Copy will always have the same index as the source worksheet had: https://stackoverflow.com/questions/36845564/clone-excel-worksheet-and-assign-a-name-to-it

        return result;
    }
}
