// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The rest of Interior; 001's embedded part declares Color.</summary>
    public partial interface Interior
    {
        dynamic Pattern { get; set; }
        dynamic ThemeColor { get; set; }
    }
}
