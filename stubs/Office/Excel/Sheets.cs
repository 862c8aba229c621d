// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>Worksheets and chart sheets; items come back as dynamic, as with embedded interop types.</summary>
    public interface Sheets : IEnumerable
    {
        dynamic this[object Index] { get; }

        int Count { get; }

        dynamic Add([Optional] object Before, [Optional] object After, [Optional] object Count, [Optional] object Type);

        void Select([Optional] object Replace);

        void Copy([Optional] object Before, [Optional] object After);
    }
}
