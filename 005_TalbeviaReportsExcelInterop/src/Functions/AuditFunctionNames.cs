/*
 * Declares the four audit function names as upper-case constants and gathers them in All, a
 * read-only list in declaration order.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class AuditFunctionNames
    {
        public const string LastRefreshDate = "LASTREFRESHDATE";
        public const string LastRefreshBy = "LASTREFRESHBY";
        public const string TalbeviaToolsVersion = "VELIXOTOOLSVERSION";
        public const string TalbeviaVersion = "VELIXOVERSION";

        public static readonly IReadOnlyList<string> All = new[] { LastRefreshDate, LastRefreshBy, TalbeviaToolsVersion, TalbeviaVersion };
    }
}
