// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    public interface _NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface NameSpace : _NameSpace
    {
    }

    public interface MAPIFolder
    {
    }
}
