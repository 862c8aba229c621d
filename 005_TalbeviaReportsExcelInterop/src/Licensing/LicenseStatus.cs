/*
 * Holds a license's evaluated state as init-only properties, built by LicenseToStatusConverter or
 * as a not-found placeholder.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class LicenseStatus
    {
        public bool IsLoaded { get; init; }
        public bool IsValid { get; init; }
        /// <summary>
        /// The comparison is strict, so a license with today's date is still valid. The default
        /// DateTime.MinValue always counts as expired.
        /// </summary>
        public bool IsExpired => ExpirationDate < DateTime.Today;
        public DateTime ExpirationDate { get; init; }
        public int? MaximumNumberOfWorksheets { get; init; }
        public int? MaximumNumberOfTalbeviaCells { get; init; }
        public IEnumerable<string> LicensedModules { get; init; } = Array.Empty<string>();
    }
}
