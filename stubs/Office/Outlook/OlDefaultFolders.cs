// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>Only the folder the add-in names.</summary>
    public enum OlDefaultFolders
    {
        olFolderInbox = 6
    }
}
