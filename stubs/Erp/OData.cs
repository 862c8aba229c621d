// Stand-in for the ERP server's OData generic inquiries, written from the add-in's calls: the service document
// (XML for v3, JSON for v4, JSON on request), $metadata (EDMX generated from the data file's inquiries) and the
// entity sets with $filter, $skip, $top and $select, as OData v3 JSON (light) under /OData/<tenant>/
// and as OData v4 JSON under /ODataV4/<tenant>/ and /t/<tenant>/api/odata/gi/; an inquiry marked public in the data file
// is read without signing in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json.Linq;

namespace Talbevia.Stubs.Erp
{
    static class OData
    {
        const string Namespace = "Default";

        public static void Handle(Request request, bool v4, TenantData tenant, string serviceRoot, string[] rest)
        {
            if (request.Method != "GET" && request.Method != "HEAD")
                throw new HttpError(405, "The inquiries are read-only.");
            var data = Program.Data;
            var principal = Program.Authenticate(request, tenant?.Name);
            // A public inquiry is read without signing in, in the URL's tenant, else the first (the site's default).
            if (principal == null && rest.Length == 1 && data.Inquiries.TryGetValue(rest[0], out var open) && open.Public)
                tenant = tenant ?? data.Tenants.Values.First();
            else
            {
                if (principal == null)
                    throw new HttpError(401, "Authentication failed.");
                if (tenant != null && tenant.Name != principal.TenantName)
                    throw new HttpError(401, $"User '{principal.UserName}' has no access to tenant '{tenant.Name}'.");
                tenant = principal.Tenant;
            }
            var version = v4 ? ("OData-Version", "4.0") : ("DataServiceVersion", "3.0;");
            var exposed = data.Inquiries.Values.Where(i => data.IsExposed(tenant, i.Name)).ToList();
            var context = v4 ? "@odata.context" : "odata.metadata";

            if (rest.Length == 0)
            {
                var json = v4 || request.Query["$format"] == "json" || (request.Header("Accept") ?? "").Contains("json");
                var sets = exposed.Select(i => new JObject(new JProperty("name", i.Name), new JProperty("url", i.Name)));
                Program.Reply(request, 200, json ? "application/json" : "application/xml",
                              json ? new JObject(new JProperty(context, serviceRoot + "$metadata"), new JProperty("value", new JArray(sets))).ToString(Formatting.None)
                                   : ServiceDocument(serviceRoot, exposed), version);
                return;
            }
            if (rest.Length == 1 && rest[0] == "$metadata")
            {
                Program.Reply(request, 200, "application/xml", Metadata(exposed, v4), version);
                return;
            }
            var inquiry = rest.Length == 1 ? exposed.FirstOrDefault(i => i.Name.Equals(rest[0], StringComparison.OrdinalIgnoreCase)) : null;
            if (inquiry == null)
                throw new HttpError(404, $"Resource not found for the segment '{string.Join("/", rest)}'.");
            try
            {
                var rows = Query(request, data.GetRows(tenant, inquiry), inquiry, v4, out var fields);
                var selected = fields == inquiry.Fields ? "" : v4 ? "(" + string.Join(",", fields.Select(f => f.Name)) + ")" : "&$select=" + string.Join(",", fields.Select(f => f.Name));
                var entries = rows.Select(row => new JObject(fields.Select(f => new JProperty(f.Name, JsonValue(row[f.Name], v4)))));
                var body = new JObject(new JProperty(context, serviceRoot + "$metadata#" + inquiry.Name + selected), new JProperty("value", new JArray(entries)));
                Program.Reply(request, 200, "application/json", body.ToString(Formatting.None), version);
            }
            catch (ODataException e)
            {
                throw new HttpError(400, e.Message);
            }
        }

        static IEnumerable<Row> Query(Request request, IEnumerable<Row> rows, InquiryDef inquiry, bool v4, out List<FieldDef> fields)
        {
            FieldDef Field(string name) => inquiry.Field(name.Trim()) ?? throw new ODataException($"Property '{name.Trim()}' is not defined on '{inquiry.Name}'.");
            var filter = request.Query["$filter"];
            if (!string.IsNullOrWhiteSpace(filter))
                rows = rows.Where(ODataFilter.Parse(filter, inquiry, v4));
            if (int.TryParse(request.Query["$skip"], out var skip))
                rows = rows.Skip(skip);
            if (int.TryParse(request.Query["$top"], out var top))
                rows = rows.Take(top);
            var select = request.Query["$select"];
            fields = string.IsNullOrWhiteSpace(select) || select.Trim() == "*" ? inquiry.Fields : select.Split(',').Select(Field).ToList();
            return rows.ToList();
        }

        /// <summary>OData v3's AtomPub service document: one collection per inquiry.</summary>
        static string ServiceDocument(string serviceRoot, List<InquiryDef> inquiries) => Xml(w =>
        {
            const string app = "http://www.w3.org/2007/app", atom = "http://www.w3.org/2005/Atom";
            w.WriteStartElement("service", app);
            w.WriteAttributeString("xml", "base", null, serviceRoot);
            w.WriteAttributeString("xmlns", "atom", null, atom);
            w.WriteStartElement("workspace", app);
            w.WriteElementString("title", atom, Namespace);
            foreach (var inquiry in inquiries)
            {
                w.WriteStartElement("collection", app);
                w.WriteAttributeString("href", inquiry.Name);
                w.WriteElementString("title", atom, inquiry.Name);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
        });

        /// <summary>CSDL of the inquiries: EDMX 4.0 for v4, EDMX 1.0 with data services version 3.0 for v3.</summary>
        static string Metadata(List<InquiryDef> inquiries, bool v4) => Xml(w =>
        {
            var edmx = v4 ? "http://docs.oasis-open.org/odata/ns/edmx" : "http://schemas.microsoft.com/ado/2007/06/edmx";
            var edm = v4 ? "http://docs.oasis-open.org/odata/ns/edm" : "http://schemas.microsoft.com/ado/2009/11/edm";
            const string m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            void Element(string name, params (string name, string value)[] attributes)
            {
                w.WriteStartElement(name, edm);
                foreach (var (n, value) in attributes)
                    w.WriteAttributeString(n, value);
            }
            w.WriteStartElement("edmx", "Edmx", edmx);
            w.WriteAttributeString("Version", v4 ? "4.0" : "1.0");
            w.WriteStartElement("edmx", "DataServices", edmx);
            if (!v4)
                w.WriteAttributeString("m", "DataServiceVersion", m, "3.0");
            Element("Schema", ("Namespace", Namespace));
            foreach (var inquiry in inquiries)
            {
                Element("EntityType", ("Name", inquiry.Name));
                Element("Key");
                foreach (var key in inquiry.Keys)
                {
                    Element("PropertyRef", ("Name", key));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                foreach (var field in inquiry.Fields)
                {
                    var type = "Edm." + (field.Type == "DateTime" && v4 ? "DateTimeOffset" : field.Type);
                    Element("Property", ("Name", field.Name), ("Type", type), ("Nullable", field.Nullable ? "true" : "false"));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            Element("EntityContainer", ("Name", Namespace));
            if (!v4)
                w.WriteAttributeString("m", "IsDefaultEntityContainer", m, "true");
            foreach (var inquiry in inquiries)
            {
                Element("EntitySet", ("Name", inquiry.Name), ("EntityType", Namespace + "." + inquiry.Name));
                w.WriteEndElement();
            }
            w.WriteEndDocument();
        });

        /// <summary>A value in OData JSON: v3 writes Decimal as a string and binary as base64, v4 a number and base64url.</summary>
        static JToken JsonValue(object value, bool v4)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (value)
            {
                case null: return JValue.CreateNull();
                case DateTime d: return d.ToString(v4 ? "yyyy-MM-dd'T'HH:mm:ss.fff'Z'" : "yyyy-MM-dd'T'HH:mm:ss.fff", inv);
                case byte[] b: return v4 ? Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_') : Convert.ToBase64String(b);
                case decimal n: return v4 ? new JValue(n) : new JValue(n.ToString(inv));
                default: return new JValue(value);
            }
        }

        public static string Xml(Action<XmlWriter> write)
        {
            var text = new Utf8StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                write(writer);
            return text.ToString();
        }

        class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
