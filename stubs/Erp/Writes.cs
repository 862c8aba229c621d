// Stand-in for the ERP server's GL journal batches and project forecasts, written from the add-in's writeback:
// what the REST API and the SOAP screens write, checked against the tenant's data (ledgers, branches, periods,
// accounts, subaccounts, projects...), numbered, stored in memory, released; forecasts go into the forecast rows
// and, on "update budget", into the budget rows that the inquiries read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Talbevia.Stubs.Erp
{
    class TenantWrites
    {
        public readonly Dictionary<string, JObject> Batches = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, JObject> Forecasts = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
    }

    static class Writes
    {
        const string Pro = "TalbeviaReportsPro-";
        static readonly Dictionary<string, TenantWrites> _writes = new Dictionary<string, TenantWrites>(StringComparer.OrdinalIgnoreCase);

        public static TenantWrites For(TenantData tenant) => _writes.TryGetValue(tenant.Name, out var w) ? w : _writes[tenant.Name] = new TenantWrites();

        /// <summary>The value of the first of the fields present: {"value": x} as the REST API writes it, or a plain x.</summary>
        public static string Get(JObject entity, params string[] names)
        {
            foreach (var token in names.Select(name => entity.Properties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value))
            {
                var value = token is JObject wrapped ? wrapped["value"] : token;
                if (value != null && value.Type != JTokenType.Null)
                    return value.Type == JTokenType.String ? (string)value : value.ToString(Newtonsoft.Json.Formatting.None);
            }
            return null;
        }

        public static void Set(JObject entity, string name, JToken value) => entity[name] = new JObject(new JProperty("value", value));

        static decimal Amount(JObject entity, params string[] names) =>
            decimal.TryParse(Get(entity, names), NumberStyles.Float, CultureInfo.InvariantCulture, out var amount) ? amount : 0m;

        static IEnumerable<JObject> Details(JObject entity, string name) => (entity[name] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();

        static List<Row> Rows(TenantData tenant, string inquiry) => Program.Data.GetRows(tenant, Program.Data.Inquiries[Pro + inquiry]);

        /// <summary>The row of an inquiry with the code, or a 422 naming what was not found.</summary>
        static Row Require(TenantData tenant, string inquiry, string field, string code, Func<Row, bool> also = null) =>
            Program.Data.Find(tenant, Pro + inquiry, field, code, also) ?? throw new HttpError(422, $"{field.Replace("CD", "")} '{code}' was not found.");

        /// <summary>"MMYYYY" from "MMYYYY" or "MM-YYYY", if the tenant has that period.</summary>
        static string Period(TenantData tenant, string text) => (string)Require(tenant, "FinPeriods", "FinPeriodID", text?.Replace("-", "").Trim())["FinPeriodID"];

        /// <summary>
        /// Checks a GL batch (REST field names; the SOAP screen maps its own onto them), fills its period from its date,
        /// numbers it when new, and stores it. A release also wants it off hold and balanced.
        /// </summary>
        public static JObject SaveBatch(TenantData tenant, JObject batch, bool release)
        {
            var batches = For(tenant).Batches;
            var number = Get(batch, "BatchNbr");
            var existing = number != null && batches.TryGetValue(number, out var found) ? found : null;
            if (existing != null && Get(existing, "Status") == "Released")
                throw new HttpError(422, $"Batch {number} is released and cannot be changed.");
            if (Get(batch, "LedgerID") is string ledger)
                Require(tenant, "Ledgers", "LedgerCD", ledger);
            var period = Get(batch, "PostPeriod");
            if (period == null && DateTime.TryParse(Get(batch, "TransactionDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date))
                period = (string)Rows(tenant, "FinPeriods").FirstOrDefault(p => (DateTime)p["StartDate"] <= date.Date && date.Date < (DateTime)p["EndDate"])?["FinPeriodID"]
                         ?? throw new HttpError(422, $"No financial period contains {date:yyyy-MM-dd}.");
            if (period != null)
                Set(batch, "PostPeriod", Period(tenant, period));
            decimal debits = 0, credits = 0;
            var lineNumber = 0;
            foreach (var line in new[] { batch }.Concat(Details(batch, "Details")))
            {
                if (Get(line, "BranchID") is string branch)
                    Require(tenant, "Branches", "BranchCD", branch);
                if (line == batch)
                    continue;
                var account = Require(tenant, "Accounts", "AccountCD", Get(line, "Account") ?? throw new HttpError(422, "A line has no account."));
                if (!(bool)account["Active"])
                    throw new HttpError(422, $"Account '{account["AccountCD"]}' is inactive.");
                if (Get(line, "Subaccount") is string sub)
                    Require(tenant, "Subaccounts", "SubaccountCD", sub.Replace("-", ""));
                var project = Get(line, "Project") is string projectCD ? Require(tenant, "Projects", "ProjectCD", projectCD) : null;
                if (project != null && Get(line, "ProjectTask") is string task)
                    Require(tenant, "ProjectTasks", "TaskCD", task, r => (int)r["ProjectID"] == (int)project["ProjectID"]);
                debits += Amount(line, "DebitAmount");
                credits += Amount(line, "CreditAmount");
                line["id"] = line["id"] ?? Guid.NewGuid().ToString();
                line["rowNumber"] = ++lineNumber;
            }
            var hold = bool.TryParse(Get(batch, "Hold"), out var h) && h;
            if (release && (hold || debits != credits))
                throw new HttpError(422, hold ? "A batch on hold cannot be released." : $"Batch is out of balance: debits {debits:0.00}, credits {credits:0.00}.");
            number = existing != null ? number : (batches.Keys.Select(int.Parse).DefaultIfEmpty().Max() + 1).ToString("000000", CultureInfo.InvariantCulture);
            batch["id"] = existing?["id"] ?? Guid.NewGuid().ToString();
            batch["rowNumber"] = 1;
            foreach (var (name, value) in new (string, JToken)[] { ("BatchNbr", number), ("Module", "GL"), ("Status", hold ? "On Hold" : "Balanced"), ("DebitTotal", debits), ("CreditTotal", credits) })
                Set(batch, name, value);
            return batches[number] = batch;
        }

        public static JObject FindBatch(TenantData tenant, JObject keys) =>
            For(tenant).Batches.Values.FirstOrDefault(b => (string)keys["id"] != null && (string)b["id"] == (string)keys["id"])
            ?? (Get(keys, "BatchNbr") is string number && For(tenant).Batches.TryGetValue(number, out var batch) ? batch : null);

        public static void ReleaseBatch(JObject batch) => Set(batch, "Status", "Released");

        /// <summary>
        /// Stores a project's forecast revision and writes its lines (by code) into the forecast rows (by ID) with the
        /// time of the change, so a later refresh of the forecast inquiry sees them.
        /// </summary>
        public static JObject SaveForecast(TenantData tenant, JObject forecast)
        {
            var projectCD = Get(forecast, "Project") ?? throw new HttpError(422, "The forecast has no project.");
            var projectID = (int)Require(tenant, "Projects", "ProjectCD", projectCD)["ProjectID"];
            var revision = Get(forecast, "Revision") ?? throw new HttpError(422, "The forecast has no revision.");
            foreach (var line in Details(forecast, "ForecastDetails"))
            {
                var finPeriod = Period(tenant, Get(line, "FinancialPeriod") ?? throw new HttpError(422, "A forecast line has no financial period."));
                var row = Upsert(tenant, "PMForecastDetail", LineKey(tenant, projectID, line).Concat(new (string, object)[] { ("RevisionID", revision), ("FinPeriodID", finPeriod) }));
                row["Description"] = Get(line, "Description") ?? row["Description"];
                row["Qty"] = Amount(line, "OriginalBudgetedQuantity");
                row["CuryAmount"] = Amount(line, "OriginalBudgetedAmount");
                row["RevisedQty"] = Amount(line, "RevisedBudgetedQuantity");
                row["CuryRevisedAmount"] = Amount(line, "RevisedBudgetedAmount");
                line["id"] = line["id"] ?? Guid.NewGuid().ToString();
            }
            var key = projectCD.Trim() + "/" + revision.Trim();
            forecast["id"] = For(tenant).Forecasts.TryGetValue(key, out var old) ? old["id"] : Guid.NewGuid().ToString();
            forecast["rowNumber"] = 1;
            return For(tenant).Forecasts[key] = forecast;
        }

        /// <summary>
        /// Sets the revised budget of each budget line of the project from the totals of the forecast revision's lines,
        /// adding the budget lines that are missing (without apply: only checks that there are lines).
        /// </summary>
        public static void UpdateBudgetFromForecast(TenantData tenant, string projectCD, string revision, bool apply)
        {
            var projectID = (int)Require(tenant, "Projects", "ProjectCD", projectCD)["ProjectID"];
            var keys = new[] { "ProjectID", "TaskID", "CostCodeID", "AccountGroupID", "InventoryID" };
            var lines = Rows(tenant, "PMForecastDetail").Where(r => (int)r["ProjectID"] == projectID && string.Equals((string)r["RevisionID"], revision, StringComparison.OrdinalIgnoreCase))
                                                       .GroupBy(r => string.Join("|", keys.Select(k => r[k]))).ToList();
            if (lines.Count == 0)
                throw new HttpError(422, $"Project {projectCD} has no forecast lines in revision {revision}.");
            foreach (var line in lines.Where(_ => apply))
            {
                var row = Upsert(tenant, "PMBudget", keys.Select(k => (k, line.First()[k])));
                row["Description"] = row["Description"] ?? line.First()["Description"];
                row["RevisedAmount"] = row["CuryRevisedAmount"] = line.Sum(r => (decimal)r["CuryRevisedAmount"]);
                row["RevisedQty"] = line.Sum(r => (decimal)r["RevisedQty"]);
            }
        }

        /// <summary>The IDs of a forecast line's project, task, cost code (else the default one), account group and item (else the empty one).</summary>
        static IEnumerable<(string, object)> LineKey(TenantData tenant, int projectID, JObject line)
        {
            string Code(string field) => Get(line, field) ?? throw new HttpError(422, $"A forecast line has no {field}.");
            var costCode = Get(line, "CostCode") is string cc ? Require(tenant, "CostCodes", "CostCodeCD", cc) : Rows(tenant, "CostCodes").First(r => (bool)r["Default"]);
            var item = Require(tenant, "InventoryItems", "InventoryCD", Get(line, "InventoryID") ?? "<N/A>");
            return new (string, object)[]
            {
                ("ProjectID", projectID), ("TaskID", Require(tenant, "ProjectTasks", "TaskCD", Code("ProjectTask"), r => (int)r["ProjectID"] == projectID)["TaskID"]),
                ("CostCodeID", costCode["CostCodeID"]), ("AccountGroupID", Require(tenant, "AccountGroups", "AccountGroupCD", Code("AccountGroup"))["AccountGroupID"]),
                ("InventoryID", item["InventoryID"]),
            };
        }

        /// <summary>The row with these key values (added with defaults when missing), stamped with the time of the change.</summary>
        static Row Upsert(TenantData tenant, string inquiry, IEnumerable<(string field, object value)> key)
        {
            var rows = Rows(tenant, inquiry);
            var values = key.ToList();
            var row = rows.FirstOrDefault(r => values.All(k => Equals(r[k.field], k.value) || (k.value is string s && s.Equals(r[k.field] as string, StringComparison.OrdinalIgnoreCase))));
            if (row == null)
            {
                rows.Add(row = new Row(Program.Data.Inquiries[Pro + inquiry].Fields.ToDictionary(f => f.Name, ErpData.DefaultValue)));
                values.ForEach(k => row[k.field] = k.value);
            }
            var now = DateTime.UtcNow;
            row["LastModifiedDateTime"] = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMillisecond));
            return row;
        }
    }
}
