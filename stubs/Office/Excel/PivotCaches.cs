// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;
    using System.Runtime.InteropServices;

    public interface PivotCaches : IEnumerable
    {
        PivotCache Create(XlPivotTableSourceType SourceType, [Optional] object SourceData, [Optional] object Version);
    }
}
