using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Cref
{
    public static class RangeAddressExtensions
    {
        /// <summary>
        /// The range's absolute A1-style address without the sheet name, for example "$A$1:$B$2".
        /// </summary>
        public static string AddressA1(this Range range)
        {
            return range.Address[true, true, XlReferenceStyle.xlA1, false];
        }
    }
}
