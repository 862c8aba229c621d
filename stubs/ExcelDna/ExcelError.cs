// Stand-in for Excel-DNA's ExcelError, written from the add-in's calls.
namespace ExcelDna.Integration
{
    /// <summary>Excel error values a function may return; the value is Excel's error code.</summary>
    public enum ExcelError
    {
        /// <summary>#N/A</summary>
        ExcelErrorNA = 42,

        /// <summary>#REF!</summary>
        ExcelErrorRef = 23,
    }
}
