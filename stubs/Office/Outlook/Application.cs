// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    public partial interface _Application
    {
        NameSpace GetNamespace(string Type);
    }

    /// <summary>The coclass interface, as the add-in names it.</summary>
    public interface Application : _Application
    {
    }
}
