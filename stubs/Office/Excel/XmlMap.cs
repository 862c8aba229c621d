// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Named by the application event sink only; no member is called.</summary>
    public interface XmlMap
    {
    }
}
