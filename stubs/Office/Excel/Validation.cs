// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;

    public interface Validation
    {
        /// <summary>Returns a value (Excel's own is void) because the add-in discards it with "_ =".</summary>
        object Add(XlDVType Type, [Optional] object AlertStyle, [Optional] object Operator, [Optional] object Formula1, [Optional] object Formula2);

        string InputMessage { get; set; }
    }
}
