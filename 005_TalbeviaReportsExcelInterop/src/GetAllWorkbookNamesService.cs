/*
 * Lists the defined names of a given workbook as Name objects, after asserting the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Name = Microsoft.Office.Interop.Excel.Name;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetAllWorkbookNamesService : IGetAllWorkbookNames
    {
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetAllWorkbookNamesService(IMainThreadAssert mainThreadAssert)
        {
            _mainThreadAssert = mainThreadAssert;
        }
        
        public IEnumerable<Name> Get(Workbook workbook)
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // Cast is deferred, so the Names collection is read only when the caller enumerates
            // the result, not inside this call.
            return workbook.Names.Cast<Name>();
        }
    }
}
