/*
 * Turns a License's string properties into a LicenseStatus. Expiration date, module list and
 * numeric limits are parsed leniently, so missing or malformed values give defaults instead of
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class LicenseToStatusConverter : ILicenseToStatusConverter
    {
        public LicenseStatus Convert(License license)
        {
            // MinValue makes IsExpired true when the date is absent.
            var expirationDate = DateTime.MinValue;

            if (license.Properties.ContainsKey("ExpirationDate"))
            {
                // The parse result is ignored. On failure, TryParse sets expirationDate to
                // MinValue, so an unreadable date also reads as expired.
                DateTime.TryParse(license.Properties["ExpirationDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out expirationDate);
            }

            var modules = new List<string>();

            if (license.Properties.ContainsKey("Modules"))
            {
                // Empty entries are skipped. For example, "GL;;PM;" yields GL and PM.
                foreach (var module in license.Properties["Modules"].Split(';'))
                {
                    if (!string.IsNullOrEmpty(module))
                    {
                        modules.Add(module);
                    }
                }
            }

            return new LicenseStatus
            {
                IsLoaded = true,
                IsValid = license.IsValid(),
                ExpirationDate = expirationDate,
                LicensedModules = modules,
                MaximumNumberOfTalbeviaCells = GetIntProperty("MaxTalbeviaCells"),
                MaximumNumberOfWorksheets = GetIntProperty("MaxSheets")
            };

            // Returns null when the property is absent or not an integer. For example, "42" gives
            // 42 and "abc" gives null.
            int? GetIntProperty(string property)
            {
                if (license.Properties.TryGetValue(property, out var value) && int.TryParse(value, out var number))
                {
                    return number;
                }

                return null;
            }
        }
    }
}
