// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;

    /// <summary>The areas of a multiple selection; enumerates Range items.</summary>
    public interface Areas : IEnumerable
    {
    }
}
