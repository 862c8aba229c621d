/*
 * Formats a range's address in A1 notation, after asserting the main thread.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Type = System.Type;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the A1-style address of the given range.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GetRangeAddressService: IGetRangeAddress
    {
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetRangeAddressService(IMainThreadAssert mainThreadAssert)
        {
            _mainThreadAssert = mainThreadAssert;
        }

        /// <inheritdoc />
        public string GetAddress(Range range)
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // Type.Missing leaves the other get_Address options at Excel's defaults. Only the
            // reference style is set explicitly.
            return range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
        }
    }
}
