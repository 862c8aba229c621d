// Stand-in for the Office interop declarations (not served): members the add-in calls.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public partial interface _Application
    {
        LanguageSettings LanguageSettings { get; }

        int Hwnd { get; }

        XlWindowState WindowState { get; set; }

        bool UserControl { get; set; }

        void Quit();
    }
}
