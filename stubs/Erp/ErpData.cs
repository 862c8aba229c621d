// Stand-in for the ERP server's database, written from the add-in's calls: the data file (data.json) read into
// inquiries (their fields and keys), tenants with their rows, users and OAuth clients; reread when the file changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Talbevia.Stubs.Erp
{
    class FieldDef
    {
        public string Name;
        public string Type; // String, Int32, Decimal, Boolean, DateTime, Binary
        public bool Nullable;
    }

    class InquiryDef
    {
        public string Name;
        public List<string> Keys = new List<string>();
        public List<FieldDef> Fields = new List<FieldDef>();
        // "lastActivity": per key of Source and per period of Periods, the latest Source row at or before that period.
        public string Computed, Source, Periods;
        // Read without signing in (the customization project's version, which the add-in checks before a sign-in).
        public bool Public;

        public FieldDef Field(string name) => Fields.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    class User
    {
        public string Name, Password, Tenant;
    }

    class Client
    {
        public string Id, Secret;
    }

    class Row : Dictionary<string, object>
    {
        public Row() : base(StringComparer.OrdinalIgnoreCase) { }
        public Row(IDictionary<string, object> other) : base(other, StringComparer.OrdinalIgnoreCase) { }
    }

    class TenantData
    {
        public string Name;
        public HashSet<string> Hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, List<Row>> Rows = new Dictionary<string, List<Row>>(StringComparer.OrdinalIgnoreCase);
        public List<JObject> GLBudget = new List<JObject>();
    }

    class ErpData
    {
        public Dictionary<string, InquiryDef> Inquiries = new Dictionary<string, InquiryDef>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, TenantData> Tenants = new Dictionary<string, TenantData>(StringComparer.OrdinalIgnoreCase);
        public List<User> Users = new List<User>();
        public List<Client> Clients = new List<Client>();
        public JObject Version;
        public List<(string Name, string Version)> Endpoints = new List<(string, string)>();
        public Dictionary<string, Dictionary<string, string>> Screens = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static ErpData Load(string path)
        {
            JObject json;
            using (var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                json = JObject.Load(reader);
            var data = new ErpData { Version = (JObject)json["version"] };
            foreach (var e in json["endpoints"] ?? new JArray())
                data.Endpoints.Add(((string)e["name"], (string)e["version"]));
            foreach (var u in json["users"] ?? new JArray())
                data.Users.Add(new User { Name = (string)u["name"], Password = (string)u["password"], Tenant = (string)u["tenant"] });
            foreach (var c in json["clients"] ?? new JArray())
                data.Clients.Add(new Client { Id = (string)c["id"], Secret = (string)c["secret"] });
            foreach (var s in (JObject)json["screens"] ?? new JObject())
                data.Screens[s.Key] = ((JObject)s.Value).Properties().ToDictionary(p => p.Name, p => (string)p.Value, StringComparer.OrdinalIgnoreCase);
            foreach (var i in (JObject)json["inquiries"])
            {
                var def = new InquiryDef { Name = i.Key, Computed = (string)i.Value["computed"], Source = (string)i.Value["source"], Periods = (string)i.Value["periods"], Public = (bool?)i.Value["public"] ?? false };
                def.Keys.AddRange(i.Value["key"]?.Values<string>() ?? Enumerable.Empty<string>());
                foreach (string f in i.Value["fields"])
                {
                    var parts = f.Split(':');
                    var type = parts.Length > 1 ? parts[1].Trim() : "String";
                    var name = parts[0].Trim();
                    def.Fields.Add(new FieldDef { Name = name, Type = type.TrimEnd('?'), Nullable = !def.Keys.Contains(name) && (type.EndsWith("?") || type == "String" || type == "Binary") });
                }
                data.Inquiries[def.Name] = def;
            }
            foreach (var t in (JObject)json["tenants"])
            {
                var tenant = new TenantData { Name = t.Key };
                foreach (var h in t.Value["hidden"]?.Values<string>() ?? Enumerable.Empty<string>())
                    tenant.Hidden.Add(h);
                foreach (var set in (JObject)t.Value["rows"] ?? new JObject())
                {
                    if (!data.Inquiries.TryGetValue(set.Key, out var def))
                        throw new InvalidDataException($"Tenant {t.Key}: rows for an undeclared inquiry {set.Key}");
                    tenant.Rows[def.Name] = set.Value.Select(r => data.ToRow(def, (JObject)r)).ToList();
                }
                tenant.GLBudget.AddRange(t.Value["glBudget"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>());
                data.Tenants[t.Key] = tenant;
            }
            return data;
        }

        Row ToRow(InquiryDef def, JObject source)
        {
            var row = new Row();
            foreach (var field in def.Fields)
            {
                var token = source.Properties().FirstOrDefault(p => p.Name.Equals(field.Name, StringComparison.OrdinalIgnoreCase))?.Value;
                row[field.Name] = token == null || token.Type == JTokenType.Null ? DefaultValue(field) : ToValue(field.Type, token);
            }
            return row;
        }

        public static object DefaultValue(FieldDef field) =>
            field.Nullable ? null : field.Type == "Int32" ? 0 : field.Type == "Decimal" ? 0m : field.Type == "Boolean" ? false : field.Type == "DateTime" ? new DateTime(1900, 1, 1) : (object)null;

        /// <summary>
        /// A value of the field's type (String, Int32, Decimal, Boolean, DateTime or Binary) from the data file. Binary values are
        /// given as a number (eight bytes, big-endian, like a SQL rowversion) or as hexadecimal digits.
        /// </summary>
        static object ToValue(string type, JToken token)
        {
            var text = token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            switch (type)
            {
                case "Int32": return int.Parse(text, CultureInfo.InvariantCulture);
                case "Decimal": return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                case "Boolean": return bool.Parse(text);
                case "DateTime": return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                case "Binary" when token.Type == JTokenType.Integer: return BitConverter.GetBytes((long)token).Reverse().ToArray();
                case "Binary": return HexToBytes(text);
                default: return text;
            }
        }

        public static byte[] HexToBytes(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        public bool IsExposed(TenantData tenant, string inquiry) => Inquiries.ContainsKey(inquiry) && !tenant.Hidden.Contains(inquiry);

        /// <summary>The rows of an inquiry in a tenant: stored, or computed from another inquiry's rows.</summary>
        public List<Row> GetRows(TenantData tenant, InquiryDef def)
        {
            if (def.Computed == null)
                return tenant.Rows.TryGetValue(def.Name, out var rows) ? rows : (tenant.Rows[def.Name] = new List<Row>());
            if (def.Computed != "lastActivity")
                throw new InvalidDataException($"Inquiry {def.Name}: unknown computation {def.Computed}");
            var source = Inquiries[def.Source];
            var segmentKeys = source.Keys.Where(k => !k.Equals("FinPeriodID", StringComparison.OrdinalIgnoreCase)).ToList();
            var history = GetRows(tenant, source).GroupBy(r => string.Join("|", segmentKeys.Select(k => r[k])));
            var result = new List<Row>();
            foreach (var period in GetRows(tenant, Inquiries[def.Periods]).Select(p => (string)p["FinPeriodID"]).Distinct())
                foreach (var segment in history)
                {
                    var last = segment.Where(r => PeriodKey((string)r["FinPeriodID"]) <= PeriodKey(period))
                                      .OrderBy(r => PeriodKey((string)r["FinPeriodID"])).LastOrDefault();
                    if (last == null)
                        continue;
                    var row = new Row(last) { ["ReferenceFinPeriodID"] = period };
                    result.Add(new Row(def.Fields.ToDictionary(f => f.Name, f => row.TryGetValue(f.Name, out var v) ? v : DefaultValue(f))));
                }
            return result;
        }

        /// <summary>"MMYYYY" as YYYYMM, so periods compare in time order.</summary>
        public static int PeriodKey(string finPeriodID) => int.Parse(finPeriodID.Substring(2) + finPeriodID.Substring(0, 2), CultureInfo.InvariantCulture);

        /// <summary>The row of an inquiry whose code field equals the code (ignoring case and trailing blanks), if any.</summary>
        public Row Find(TenantData tenant, string inquiry, string codeField, string code, Func<Row, bool> also = null)
        {
            if (code == null || !Inquiries.TryGetValue(inquiry, out var def))
                return null;
            return GetRows(tenant, def).FirstOrDefault(r => string.Equals(((string)r[codeField])?.TrimEnd(), code.TrimEnd(), StringComparison.OrdinalIgnoreCase) && (also == null || also(r)));
        }
    }
}
