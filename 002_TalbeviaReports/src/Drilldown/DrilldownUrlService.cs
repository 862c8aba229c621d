/*
 * Builds a drilldown link for one GL history row. The link opens screen GL404000 on the
 * connection's site, filtered by branch, ledger, account, subaccount and the row's period range,
 * plus optional dates and unposted status. It is then wrapped as an escaped parameter of a
 * redirect page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    public class DrilldownUrlService : IDrilldownUrlService
    {
        /// <summary>
        /// The quoted slashes stay literal, so with InvariantCulture the output is always
        /// month/day/four-digit year and 24-hour time.
        /// </summary>
        public const string AcumaticaUrlDateFormat = "MM'/'dd'/'yyyy HH:mm:ss";

        public string GetTransactionsUrlByGLHistory(DrilldownData data, Branch branch, Ledger ledger, Account account, Subaccount subaccount, PostStatus postStatus)
        {
            // Throws InvalidCastException unless the entity is a GLHistoryDrilldownRow.
            var row = (GLHistoryDrilldownRow)data.Entity;

            // The branch code fills both BranchID and OrgBAccountID.
            var parts = new Dictionary<string, string>
            {
                {"CompanyID", data.Connection.Tenant},
                {"ScreenId", "GL404000"},
                {"OrganizationID", branch.Company},
                {"BranchID", branch.BranchCD},
                {"OrgBAccountID", branch.BranchCD},
                {"LedgerID", ledger.LedgerCD },
                {"AccountID", account.AccountCD},
                {"SubID", subaccount.SubaccountCD},
                {"StartPeriodID", row.FromPeriod.FinPeriodID},
                {"EndPeriodID", row.ToPeriod.FinPeriodID},
            };

            // A missing date simply omits its parameter.
            if (row.FromDate.HasValue) {
                parts.Add("StartDateUI", row.FromDate.Value.ToString(AcumaticaUrlDateFormat, CultureInfo.InvariantCulture));
            }

            if (row.ToDate.HasValue) {
                parts.Add("EndDateUI", row.ToDate.Value.ToString(AcumaticaUrlDateFormat, CultureInfo.InvariantCulture));
            }

            // HasFlag checks only the Unposted bit, so any combined status containing it adds both
            // include flags.
            if (postStatus.HasFlag(PostStatus.Unposted)) {
                parts.Add("IncludeUnreleased", "True");
                parts.Add("IncludeUnposted", "True");
            }

            // Pairs are joined unescaped here; the whole URL is escaped once below as the u
            // parameter.
            var url = data.Connection.Url + "/?" + string.Join("&", parts.Select(e => e.Key + "=" + e.Value));
            return "https://secure.redirector.example/redirect.htm?u=" + Uri.EscapeDataString(url);
        }
    }
}
