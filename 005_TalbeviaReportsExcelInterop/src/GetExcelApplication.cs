/*
 * Holds the one Excel Application object that the other services reach through
 * IGetExcelApplication, so it must be assigned before the first read. Both reading and assigning
 * assert the main thread. A read before assignment throws InvalidOperationException rather than
 * returning null.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Delivers the given Excel application to its users.
    /// </summary>
    public class GetExcelApplication : IGetExcelApplication
    {
        private Application _application;
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetExcelApplication(IMainThreadAssert mainThreadAssert)
        {
            _mainThreadAssert = mainThreadAssert;
        }

        public Application Application
        {
            get
            {
                _mainThreadAssert.EnsureThreadIsMain();
                return _application ?? throw new InvalidOperationException("The application object was not set.");
            }
            set
            {
                _mainThreadAssert.EnsureThreadIsMain();
                // Assigning null is accepted and makes later reads throw again.
                _application = value;
            }
        }
    }
}
