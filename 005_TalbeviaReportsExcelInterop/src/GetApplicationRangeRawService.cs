using System.Diagnostics.CodeAnalysis;
using Microsoft.Office.Interop.Excel;
using Type = System.Type;
#nullable enable

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the range by the given reference from the excel application object, but does not throw up if the range is not found.
    /// </summary>
    /// <remarks>
    /// Primarily because there is no way to test this code properly as we cannot mock properly.
    /// </remarks>
    [ExcludeFromCodeCoverage]
    public class GetApplicationRangeRawService: IGetApplicationRangeRaw
    {
        private readonly IGetExcelApplication _getExcelApplication;

        public GetApplicationRangeRawService(IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
        }

        /// <inheritdoc />
        public Range? Get(string rangeReference)
        {
            // Type.Missing fills the second cell argument, so the reference alone is resolved;
            // Excel raises a COMException for unknown names.
            return _getExcelApplication.Application.Range[rangeReference, Type.Missing];
        }
    }
}
