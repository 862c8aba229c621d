using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// A service which indicates whether a given workbook is open inside excel.
    /// </summary>
    public class IsWorkbookOpenService : IIsWorkbookOpen
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly Func<object, IReleaseComObjectScope> _releaseComObjectScopeFactory;

        public IsWorkbookOpenService(IGetExcelApplication getExcelApplication, Func<object, IReleaseComObjectScope> releaseComObjectScopeFactory)
        {
            _getExcelApplication = getExcelApplication;
            _releaseComObjectScopeFactory = releaseComObjectScopeFactory;
        }

        /// <summary>
        /// The comparison is an ordinal, case-sensitive match on Workbook.Name. It returns false
        /// when no workbooks are open.
        /// </summary>
        public bool IsOpen(string workbookName)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            // Relase COM objects one by one
            foreach (Workbook workbook in _getExcelApplication.Application.Workbooks)
                using (_releaseComObjectScopeFactory(workbook))
                    if (workbook.Name == workbookName)
                        return true;

            return false;
        }
    }
}
