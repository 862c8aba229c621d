// Stand-in for Office's LanguageSettings: the languages Excel runs in, here the process's UI culture.
using System.Globalization;
using Microsoft.Office.Core;

namespace ExcelHost
{
    public class HostLanguageSettings : HostObject
    {
        protected HostLanguageSettings()
        {
        }

        public static HostLanguageSettings New() => Create<HostLanguageSettings>(new[] { typeof(LanguageSettings) });

        /// <summary>The install, user interface and help language: all the current UI culture's LCID.</summary>
        public int get_LanguageID(MsoAppLanguageID Id) => CultureInfo.CurrentUICulture.LCID;
    }
}
