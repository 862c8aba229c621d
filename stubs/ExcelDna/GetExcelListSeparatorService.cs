// Stand-in for Excel-DNA IntelliSense's GetExcelListSeparatorService, written from the add-in's calls.
using System.Globalization;

namespace ExcelDna.IntelliSense
{
    /// <summary>
    /// The list separator Excel uses for formulas: the one the host set, otherwise the current
    /// culture's list separator (Excel's default, from the system's regional settings).
    /// </summary>
    public sealed class GetExcelListSeparatorService : IGetExcelListSeparator
    {
        public static GetExcelListSeparatorService Instance { get; } = new GetExcelListSeparatorService();

        private volatile string _hostListSeparator;

        private GetExcelListSeparatorService()
        {
        }

        public char ListSeparator
        {
            get
            {
                var separator = _hostListSeparator;
                if (string.IsNullOrEmpty(separator))
                {
                    separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                }

                return string.IsNullOrEmpty(separator) ? ',' : separator[0];
            }
        }

        /// <summary>
        /// The stand-in's own addition: the host sets Excel's list separator (null goes back to
        /// the culture's).
        /// </summary>
        public void SetListSeparator(char? listSeparator) =>
            _hostListSeparator = listSeparator?.ToString();
    }
}
