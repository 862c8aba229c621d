// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public interface Window
    {
        dynamic ActiveSheet { get; }
        dynamic Parent { get; }
        Sheets SelectedSheets { get; }
    }
}
