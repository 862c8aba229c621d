namespace Talbevia.NX.Tools
{
    using Microsoft.Office.Interop.Excel;
    using Range = Microsoft.Office.Interop.Excel.Range;

    public partial class Vba
    {
        /// <summary>
        /// Absolute A1 address with the workbook and worksheet, e.g. "[Q1.xlsx]Sheet1!$A$1:$B$2",
        /// the A1 counterpart of GetFullyQualifiedR1C1Address.
        /// </summary>
        private static string GetFullyQualifiedA1Address(Range range) =>
            range.Address[true, true, XlReferenceStyle.xlA1, true];
    }
}
