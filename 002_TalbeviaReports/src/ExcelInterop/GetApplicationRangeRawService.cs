/*
 * Asks the Excel application for a range by reference string, with no error handling of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    [ExcludeFromCodeCoverage]
    public class GetApplicationRangeRawService : IGetApplicationRangeRaw
    {
        private readonly IGetExcelApplication _getExcelApplication;

        public GetApplicationRangeRawService(
            IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
        }

        public Range Get(string rangeReference)
        {
            // Excel resolves the string itself, so a failed lookup surfaces as a COM exception,
            // which GetApplicationRangeService translates.
            return _getExcelApplication.Application.Range[rangeReference];
        }
    }
}
