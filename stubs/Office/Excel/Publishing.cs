// Stand-in for the Office interop declarations (not served): members the add-in calls.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public interface PublishObjects
    {
        PublishObject Add(XlSourceType SourceType, string Filename, [Optional] object Sheet, [Optional] object Source, [Optional] object HtmlType, [Optional] object DivID, [Optional] object Title);
    }

    public interface PublishObject
    {
        void Publish([Optional] object Create);

        void Delete();
    }

    public enum XlHtmlType
    {
        xlHtmlStatic = 0,
        xlHtmlCalc = 1,
        xlHtmlList = 2,
        xlHtmlChart = 3
    }
}
