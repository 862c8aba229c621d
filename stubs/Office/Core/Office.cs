// Stand-in for the Office interop declarations (not served): members the add-in calls.
using System.Collections;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateMixed = -2,
        msoTriStateToggle = -3
    }

    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI = 2,
        msoLanguageIDHelp = 3,
        msoLanguageIDExeMode = 4,
        msoLanguageIDUIPrevious = 5
    }

    public interface LanguageSettings
    {
        int get_LanguageID(MsoAppLanguageID Id);
    }

    public interface CustomXMLParts : IEnumerable
    {
        CustomXMLParts SelectByNamespace(string NamespaceURI);
    }

    public interface CustomXMLPart
    {
        string XML { get; }

        void Delete();
    }
}
