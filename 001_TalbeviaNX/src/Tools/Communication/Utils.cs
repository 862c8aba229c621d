/*
 * Strips Excel extensions from workbook names so that socket lookups match with or without an
 * extension.
 */
using System.Text.RegularExpressions;

namespace Talbevia.NX.Tools.Communication
{
    public static class Utils
    {
        /// <summary>
        /// Removes '.xls', '.xlsx' or '.xlsm' only when followed by a dot or the end,
        /// case-sensitively. 'Book.xlsx' becomes 'Book' and 'a.xlsm.b' becomes 'a.b', while
        /// 'Book.xlsb' stays unchanged.
        /// </summary>
        private static readonly Regex _workbookNameNormalizationRegex =
            new(@"\.xls[xm]?(?=\.|$)", RegexOptions.Compiled);

        public static string NormalizeWorkbookName(string workbookName)
        {
            return _workbookNameNormalizationRegex.Replace(workbookName, string.Empty);
        }
    }
}
