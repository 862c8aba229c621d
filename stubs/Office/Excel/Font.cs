// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The rest of Font; 001's embedded part declares Bold, Color, Name and Size.</summary>
    public partial interface Font
    {
        dynamic ThemeColor { get; set; }
        dynamic Underline { get; set; }
    }
}
