// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;
    using System.Runtime.InteropServices;

    public interface Workbooks : IEnumerable
    {
        Workbook this[object Index] { get; }

        Workbook Add([Optional] object Template);

        /// <summary>
        /// The first parameter is FileName, as the add-in names it in a named argument (Excel's
        /// type library spells it Filename).
        /// </summary>
        Workbook Open(string FileName, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format, [Optional] object Password, [Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended, [Optional] object Origin, [Optional] object Delimiter, [Optional] object Editable, [Optional] object Notify, [Optional] object Converter, [Optional] object AddToMru, [Optional] object Local, [Optional] object CorruptLoad);
    }
}
