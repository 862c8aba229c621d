// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public interface ListColumn
    {
        string Name { get; set; }
        Range Range { get; }
        Range DataBodyRange { get; }
    }
}
